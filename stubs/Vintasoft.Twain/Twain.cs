namespace Vintasoft.Twain
{
    public class DeviceManager { }
    public class Device { }
    public class DeviceCapabilityValueBase { }
    public class ImageAcquiringProgressEventArgs : System.EventArgs { }
}
