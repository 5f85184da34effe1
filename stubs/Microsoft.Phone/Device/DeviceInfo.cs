// Stand-in for Windows Phone: device and network information (Microsoft.Phone.Info, Microsoft.Phone.Net.NetworkInformation, Microsoft.Devices).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            if (propertyName != "DeviceUniqueId")
            {
                throw new ArgumentOutOfRangeException(nameof(propertyName));
            }
            string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : System.Environment.MachineName;
            return SHA1.HashData(Encoding.UTF8.GetBytes(id));
        }
    }

    public static class DeviceStatus
    {
        public static long DeviceTotalMemory
        {
            get { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; }
        }

        public static long ApplicationCurrentMemoryUsage
        {
            get { return System.Environment.WorkingSet; }
        }

        /// <summary>
        /// Returns the same figure as DeviceTotalMemory here; on a phone, the per-app cap is far
        /// below total memory.
        /// </summary>
        public static long ApplicationMemoryUsageLimit
        {
            get { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; }
        }

        public static string DeviceManufacturer
        {
            get
            {
                const string vendor = "/sys/class/dmi/id/sys_vendor";
                return File.Exists(vendor) ? File.ReadAllText(vendor).Trim() : RuntimeInformation.OSDescription;
            }
        }

        public static string DeviceName
        {
            get { return System.Environment.MachineName; }
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType
    {
        None = 0,
        Ethernet = 6,
        Wireless80211 = 71
    }

    public static class DeviceNetworkInformation
    {
        public static bool IsNetworkAvailable
        {
            get { return System.Environment.GetEnvironmentVariable("PHONE_NO_NETWORK") != "1"; }
        }

        public static string CellularMobileOperator
        {
            // Always empty in this stub; a phone with a SIM reports its operator name.
            get { return string.Empty; }
        }
    }

    public static class NetworkInterface
    {
        /// <summary>
        /// Only None, Ethernet or Wireless80211 come back here: any network without an up wired
        /// adapter counts as Wi-Fi, whereas a phone can also report cellular types.
        /// </summary>
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get
            {
                if (!DeviceNetworkInformation.IsNetworkAvailable)
                {
                    return NetworkInterfaceType.None;
                }
                bool wired = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                    n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up &&
                    n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet);
                return wired ? NetworkInterfaceType.Ethernet : NetworkInterfaceType.Wireless80211;
            }
        }
    }
}

namespace Microsoft.Devices
{
    public enum DeviceType
    {
        Device,
        Emulator
    }

    public static class Environment
    {
        public static DeviceType DeviceType
        {
            get { return System.Environment.GetEnvironmentVariable("PHONE_EMULATOR") == "1" ? DeviceType.Emulator : DeviceType.Device; }
        }
    }

    public sealed class VibrateController
    {
        private static readonly VibrateController defaultController = new VibrateController();

        public static VibrateController Default
        {
            get { return defaultController; }
        }

        public void Start(TimeSpan duration)
        {
            Console.WriteLine("[phone] vibrate " + (int)duration.TotalMilliseconds + " ms");
        }

        public void Stop()
        {
        }
    }
}
