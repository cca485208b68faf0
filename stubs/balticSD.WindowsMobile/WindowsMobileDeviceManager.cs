/*
 * Stand-in for balticSD's Windows Mobile device manager, device and device registry. No device is ever
 * connected: Devices stays empty and DeviceConnected never fires, and no WindowsMobileDevice can be
 * had, so reading a device's registry fails with an IOException.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace balticSD.WindowsMobile
{
    public delegate void DeviceConnectionChangedEventHandler(DeviceConnectionChangedEventArgs e);

    public class WindowsMobileDeviceManager
    {
        private readonly IList<WindowsMobileDevice> devices = new ReadOnlyCollection<WindowsMobileDevice>(new List<WindowsMobileDevice>());

        public event DeviceConnectionChangedEventHandler DeviceConnected;

        public event DeviceConnectionChangedEventHandler DeviceDisconnected;

        public IList<WindowsMobileDevice> Devices
        {
            get { return devices; }
        }
    }

    public class DeviceConnectionChangedEventArgs
    {
        public DeviceConnectionChangedEventArgs(WindowsMobileDevice device)
        {
            Device = device;
        }

        public WindowsMobileDevice Device { get; private set; }
    }

    public class WindowsMobileDevice
    {
        private WindowsMobileDevice()
        {
        }

        internal static IOException NotConnected()
        {
            return new IOException("No Windows Mobile device is connected.");
        }
    }

    public class CeRegistry
    {
        public CeRegistry(WindowsMobileDevice device)
        {
        }

        public CeRegistryKey DeviceRegistryCurrentUser
        {
            get { throw WindowsMobileDevice.NotConnected(); }
        }
    }

    public class CeRegistryKey
    {
        private CeRegistryKey()
        {
        }

        public CeRegistryKey OpenSubKey(string name)
        {
            throw WindowsMobileDevice.NotConnected();
        }

        public object GetValue(string name, object defaultValue)
        {
            throw WindowsMobileDevice.NotConnected();
        }
    }
}
