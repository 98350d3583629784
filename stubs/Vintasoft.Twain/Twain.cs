// Stand-in for the Vintasoft.Twain library, which no registry serves: a device manager and devices
// over the virtual sources of stubs/VirtualTwain, with only the members that PelviRix.Scanner and
// ScanSession call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VirtualTwain;

namespace Vintasoft.Twain
{
    public class DeviceManager
    {
        public List<Device> Devices { get; private set; }

        public Device DefaultDevice { get; set; }

        public bool IsOpened { get; private set; }

        public void Open()
        {
            Devices = VirtualSource.Create<Device>();
            DefaultDevice = Devices[0];
            IsOpened = true;
        }

        public void Close()
        {
            IsOpened = false;
        }
    }

    public class Device : VirtualSource
    {
        public event EventHandler<ImageAcquiringProgressEventArgs> ImageAcquiringProgress;

        public bool IsOpened { get; private set; }

        public string[] SupportedPageSizes
        {
            get { return PageSizes.Select(code => Sizes[code].Item1).ToArray(); }
        }

        /// <summary>
        /// Only sets a flag in this stub; Vintasoft.Twain opens a session with the device.
        /// </summary>
        public void Open()
        {
            IsOpened = true;
        }

        public void Close()
        {
            IsOpened = false;
        }

        public void SetPageSize(string name)
        {
            SetPageSize(Sizes.First(size => size.Value.Item1 == name).Key);
        }

        public DeviceCapabilityValueBase GetCapabilityValue(string name)
        {
            int[] range = Ranges[name];
            return new DeviceCapabilityValueBase(range[0], range[1], range[2], range[3]);
        }

        public Bitmap AcquireImage()
        {
            if (!IsOpened)
            {
                throw new InvalidOperationException("The device is not open.");
            }
            ImageAcquiringProgress?.Invoke(this, new ImageAcquiringProgressEventArgs(0));
            Bitmap image = NextPage();
            if (image != null)
            {
                ImageAcquiringProgress?.Invoke(this, new ImageAcquiringProgressEventArgs(100));
            }
            return image;
        }
    }

    public class DeviceCapabilityValueBase
    {
        public DeviceCapabilityValueBase(float minValue, float maxValue, float stepSize, float defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            StepSize = stepSize;
            DefaultValue = defaultValue;
        }

        public float MinValue { get; }

        public float MaxValue { get; }

        public float StepSize { get; }

        public float DefaultValue { get; }
    }

    public class ImageAcquiringProgressEventArgs : EventArgs
    {
        public ImageAcquiringProgressEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; }
    }
}
