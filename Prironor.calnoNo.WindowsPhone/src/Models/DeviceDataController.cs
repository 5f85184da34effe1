/*
 * Gathers device, operating system and app facts as strings for building ad requests, all through
 * static properties, so callers need no instance. Most getters query the platform on each read:
 * DeviceExtendedProperties for the unique id, DeviceStatus for memory and model,
 * DeviceNetworkInformation for the mobile operator, and Microsoft.Devices.Environment for emulator
 * detection. App details come from the WMAppManifest.xml resource, which is parsed once and cached
 * in a static field. Several getters return fixed strings, and FileVersion falls back to "0" when
 * the isolated setting is absent.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using Prironor.calnoNo.WindowsPhone.Tools;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using System.ComponentModel;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    /// <summary>
    /// Device Data Controller
    /// </summary>
    public class DeviceDataController
    {
        /// <summary>
        /// Selects which attribute of the manifest's App element GetAppInformation returns.
        /// </summary>
        private enum AppInfoType
        {
            ProductID,
            Title,
            AppVersion
        };

        [Description("获取SDK程序集版本号")]
        public static string SDKVersion
        {
            get
            {
                return "1.2";
            }
        }

        /// <summary>
        /// Reads the assembly's AssemblyFileVersion attribute and returns an empty string when the
        /// attribute is missing or cannot be cast to that type.
        /// </summary>
        private static string GetSDKVersion()
        {
            string _SDKVer = string.Empty;
            object[] _AssemblyVer = typeof(DeviceDataController).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), true);
            if (_AssemblyVer.Length > 0)
            {
                var _Version = _AssemblyVer[0] as System.Reflection.AssemblyFileVersionAttribute;
                if (_Version != null)
                    _SDKVer = _Version.Version;
            }
            return _SDKVer;
        }

        [Description("获取硬件唯一编号 [GUID]")]
        public static string DeviceID
        {
            get
            {
                return GetDeviceUniqueId();
            }
        }

        /// <summary>
        /// Converts the raw id bytes to lowercase two-digit hex and inserts a dash after every
        /// fourth byte except the last, then uppercases the whole string. For the bytes 0a ff 01 02
        /// 03, index 3 satisfies (3+1)%4==0 and is not the last, so the string builds as
        /// "0aff0102-03" and is returned as "0AFF0102-03".
        /// </summary>
        private static string GetDeviceUniqueId()
        {
            byte[] _id = (byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId");
            string hexstr = string.Empty;
            for (int index = 0; index < _id.Length; index++)
            {
                hexstr += _id[index].ToString("x2");
                if (index != _id.Length - 1 && (index + 1) % 4 == 0)
                    hexstr += "-";
            }
            return hexstr.ToUpper();
        }

        [Description("获取当前设备总内存")]
        public static string TotalMemory
        {
            get
            {
                // Concatenating with an empty string turns the byte count into its decimal text.
                return DeviceStatus.DeviceTotalMemory + "";
            }
        }

        [Description("App当前占用内存量")]
        public static string AppUsageMemory
        {
            get
            {
                return DeviceStatus.ApplicationCurrentMemoryUsage + "";
            }
        }

        [Description("当前App占用内存峰值")]
        public static string AppMemoryUsageLimit
        {
            get
            {
                // Despite the property name, this reads the platform's memory usage limit for the
                // app, not a recorded peak.
                return DeviceStatus.ApplicationMemoryUsageLimit + "";
            }
        }

        [Description("获取手机设备名称")]
        public static string DeviceName
        {
            get
            {
                return GetDeviceName();
            }
        }

        private static string GetDeviceName()
        {
            // Manufacturer and model are joined with a single space.
            return DeviceStatus.DeviceManufacturer + " " + DeviceStatus.DeviceName;
        }

        [Description("获取运营商名称")]
        public static string Operators
        {
            get
            {
                return GetOperators();
            }
        }

        private static string GetOperators()
        {
            return DeviceNetworkInformation.CellularMobileOperator;
        }

        [Description("获取手机设备操作系统名称")]
        public static string SystemName
        {
            get
            {
                return GetSystemName();
            }
        }

        private static string GetSystemName()
        {
            return "WP";
        }

        [Description("获取手机设备操作系统版本号")]
        public static string SystemVersion
        {
            get
            {
                return GetSystemVersion();
            }
        }

        private static string GetSystemVersion()
        {
            return Environment.OSVersion.Version + "";
        }

        /// <summary>
        /// Parsed manifest, loaded by the first GetAppInformation call and reused afterwards; it is
        /// never reloaded.
        /// </summary>
        private static XDocument WMAppManifest;

        [Description("应用程序唯一标识")]
        public static string AppProductID
        {
            get
            {
                return GetAppInformation(AppInfoType.ProductID);
            }
        }

        [Description("获取应用程序名称")]
        public static string AppName
        {
            get
            {
                return GetAppInformation(AppInfoType.Title);
            }
        }

        [Description("获取应用程序版本号")]
        public static string AppVersion
        {
            get
            {
                return GetAppInformation(AppInfoType.AppVersion);
            }
        }

        public static string PhoneNumber
        {
            get
            {
                return GetPhoneNumber();
            }
        }

        /// <summary>
        /// Phone number, SIM and channel all report "0".
        /// </summary>
        private static string GetPhoneNumber()
        {
            return "0";
        }

        public static string SIM
        {
            get
            {
                return GetSIMNumber();
            }
        }

        private static string GetSIMNumber()
        {
            return "0";
        }

        public static string ScreenWidth
        {
            get
            {
                return GetScreenWidth();
            }
        }

        /// <summary>
        /// Screen size is reported as the fixed text 480 by 800, whatever the device.
        /// </summary>
        private static string GetScreenWidth()
        {
            return "480";
        }

        public static string ScreenHeight
        {
            get
            {
                return GetScreenHeight();
            }
        }

        private static string GetScreenHeight()
        {
            return "800";
        }

        public static string Channel
        {
            get
            {
                return GetChannel();
            }
        }

        private static string GetChannel()
        {
            return "0";
        }

        [Description("获取资源文件版本号")]
        public static string FileVersion
        {
            get
            {
                return GetFileVersion();
            }
        }

        private static string GetFileVersion()
        {
            // Reads the "FV" key from isolated storage settings; a missing value yields "0".
            string _FileVersion = IsolatedStorageTools.GetIsolatedSetting<string>("FV");
            if (_FileVersion != null)
                return _FileVersion;

            return "0";
        }

        [Description("获取手机运行状态：手机设备or模拟器")]
        public static string SDKState
        {
            get
            {
                // Only a confirmed emulator reports "sim"; a real device or any other device type
                // reports "dev".
                if(ValidDeviceType())
                    return "dev";
                return "sim";
            }
        }

        [Description("验证APP运行状态，模拟器 or 手机设备")]
        private static bool ValidDeviceType()
        {
            var _deviceType = Microsoft.Devices.Environment.DeviceType;
            switch (_deviceType)
            {
                case Microsoft.Devices.DeviceType.Emulator:
                    return false;
                case Microsoft.Devices.DeviceType.Device:
                    return true;
            }
            // Reached only for device types other than Emulator and Device, which are then counted
            // as a real device.
            return true;
        }

        /// <summary>
        /// 获取应用程序信息
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        private static string GetAppInformation(AppInfoType _type)
        {
            // Loads and parses the manifest on the first call only; later calls use the cached
            // document.
            if (WMAppManifest == null)
            {
                var _infoSource = System.Windows.Application.GetResourceStream(new Uri("WMAppManifest.xml", UriKind.Relative));
                WMAppManifest = XDocument.Load(_infoSource.Stream);
            }

            string _AppInfo = string.Empty;
            // All three cases read attributes of the App child of the manifest root.
            switch (_type)
            {
                case AppInfoType.ProductID:
                    _AppInfo = WMAppManifest.Root.Element("App").Attribute("ProductID").Value;
                    // Drops the first and last characters; for example, a ProductID of "{1234}"
                    // becomes "1234".
                    _AppInfo = _AppInfo.Substring(1, _AppInfo.Length - 2);
                    break;
                case AppInfoType.Title:
                    _AppInfo = WMAppManifest.Root.Element("App").Attribute("Title").Value;
                    break;
                case AppInfoType.AppVersion:
                    _AppInfo = WMAppManifest.Root.Element("App").Attribute("Version").Value;
                    break;
            }
            return _AppInfo;
        }

    }
}
