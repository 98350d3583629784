/*
 * Carries one EZTwain scan through its steps, each returning an error text or null so that
 * ScanRunner goes on only while none comes back. Open chooses the device, PrintLists answers list
 * requests, ApplySettings turns the run's Parameters into EZTwain settings, Scan leaves capture
 * and writing to ScanUtilities.WritePages, and Close releases the source. The open source is held
 * by EZTwain, not by this class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using ScanHost;

namespace PelviRix
{
    /// <summary>
    /// The first engine, on the EZTwain toolkit. Its methods give an error text, or null.
    /// </summary>
    public class EZScanner
    {
        private readonly Logger log;

        public EZScanner(Logger log)
        {
            this.log = log;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Open(string scannerName)
        {
            if (!ScanUtilities.IsTwainAvailable())
            {
                return "TWAIN is not available";
            }

            // A named scanner outside the supported devices is refused before opening; with no
            // name, the next call passes null and opens the default source.
            if (ScanUtilities.IsSet(scannerName) && !ScanUtilities.IsSupportedDevice(scannerName))
            {
                return ScanUtilities.GetLabel("SetScanner", false) + " " + scannerName;
            }

            if (!EZTwain.OpenSource(ScanUtilities.IsSet(scannerName) ? scannerName : null))
            {
                return CodeTable.GetMessage(EZTwain.GetConditionCode());
            }

            log.WriteLine("Scanner: " + ScanUtilities.GetSelectedDevice() + ", source: " + ScanUtilities.GetSelectedSource());

            return null;
        }

        /// <summary>
        /// Asks for index 0, 1, 2 and so on until it gets null: three values fill indices 0 to 2
        /// and the call for 3 ends the list; a null at 0 gives an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetList(string name)
        {
            List<string> values = new List<string>();
            string value;

            while ((value = ScanUtilities.GetNamedValue(name, values.Count)) != null)
            {
                values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// Prints the lists that the run asks for; false when it asks for none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PrintLists(Parameters param)
        {
            bool asked = false;

            // Each name needs a bool property named Get plus that name on Parameters, read by
            // reflection; a missing one makes GetProperty return null and the call throw.
            foreach (string name in new[] { "Scanners", "Sources", "PageSizes", "Resolutions", "ColorTypes", "Threshold", "Contrast", "Brightness" })
            {
                if ((bool)typeof(Parameters).GetProperty("Get" + name).GetValue(param))
                {
                    List<string> values = (name == "PageSizes") ? GetList(name).Select(code => CodeTable.GetCodeName(int.Parse(code))).ToList() : GetList(name);
                    // Names ending in s are lists; the others are ranges read as minimum, maximum,
                    // step and default, so 0, 255, 1, 128 prints as 0..255 (step 1, default 128).
                    int[] range = name.EndsWith("s") ? null : EZTwain.GetRange(name);

                    ScanUtilities.Report(log, ScanUtilities.GetLabel("Get" + name, true) + " " + ((range == null) ? ScanUtilities.JoinList(values) : range[0] + ".." + range[1] + " (step " + range[2] + ", default " + range[3] + ")"));
                    asked = true;
                }
            }

            return asked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ApplySettings(Parameters param)
        {
            string resolution = null;
            int pageSize = CodeTable.GetCodeValue(param.SetPageSize);

            if (ScanUtilities.IsSet(param.SetPageSize) && !ScanUtilities.IsSupportedCode(pageSize))
            {
                return ScanUtilities.GetLabel("SetPageSize", false) + " " + param.SetPageSize;
            }

            if (ScanUtilities.IsSet(param.SetResolution))
            {
                // The value is parsed in the invariant culture, so a non-number throws. The
                // nearest offered value wins: with 75, 150, 300 and 600 offered, a wanted 200 is
                // 125, 50, 100 and 400 away and gets 150, and a tie keeps the earlier listed
                // value.
                float wanted = float.Parse(param.SetResolution, CultureInfo.InvariantCulture);

                resolution = GetList("Resolutions").OrderBy(value => Math.Abs(float.Parse(value, CultureInfo.InvariantCulture) - wanted)).First();
                if (float.Parse(resolution, CultureInfo.InvariantCulture) != wanted)
                {
                    ScanUtilities.Report(log, "Resolution " + wanted + " not supported, using " + resolution);
                }
            }

            // Width and height are sent only when no page size is named.
            bool customSize = !ScanUtilities.IsSet(param.SetPageSize);
            // Each entry holds the error label, the EZTwain name and the value, applied in this
            // order; SetADF forces Feeder over SetSource, and a JpegQuality of 0 counts as unset.
            var settings = new List<(string, string, string)>
            {
                ("SetResolution", "Resolution", resolution),
                ("SetPageSize", "PageSize", customSize ? null : pageSize.ToString()),
                ("SetWidth", "Width", customSize ? param.SetWidth : null),
                ("SetHeight", "Height", customSize ? param.SetHeight : null),
                ("SetColorType", "ColorType", param.SetColorType),
                ("SetSource", "Source", param.SetADF ? "Feeder" : param.SetSource),
                ("SetDuplex", "Duplex", ScanUtilities.IsEnabled(param.SetDuplex).ToString()),
                ("SetThreshold", "Threshold", param.SetThreshold),
                ("SetContrast", "Contrast", param.SetContrast),
                ("SetBrightness", "Brightness", param.SetBrightness),
                ("SetRotation", "Rotation", param.SetRotation.ToString()),
                ("SetJpegQuality", "JpegQuality", (param.SetJpegQuality != 0) ? param.SetJpegQuality.ToString() : null),
                ("SetTransferType", "TransferType", param.SetTransferType),
                ("SetDeskew", "Deskew", param.SetDeskew.ToString()),
                ("SetCrop", "Crop", param.SetCrop.ToString()),
                ("SetInvert", "Invert", param.SetInvert.ToString()),
                ("ShowUI", "ShowUI", param.ShowUI.ToString()),
                ("SetConfig", "Config", param.SetConfig.ToString())
            };

            // Values that ScanUtilities.IsSet rejects are skipped; the first refused setting stops
            // the loop, and those applied before it stay applied.
            foreach (var setting in settings.Where(setting => ScanUtilities.IsSet(setting.Item3)))
            {
                if (!EZTwain.SetValue(setting.Item2, setting.Item3))
                {
                    return ScanUtilities.GetLabel(setting.Item1, false) + " " + setting.Item3 + " (" + CodeTable.GetMessage(EZTwain.GetConditionCode()) + ")";
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Scan(Parameters param)
        {
            // Its result is what ScanRunner writes as the page count.
            return ScanUtilities.WritePages(param, log, EZTwain.Acquire, EZTwain.IsBlankPage, EZTwain.WritePages);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            EZTwain.CloseSource();
        }
    }
}
