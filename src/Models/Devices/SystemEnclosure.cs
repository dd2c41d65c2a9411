/*
 * Enclosure data that ObjectExtension.ToDictionary flattens into keys such as
 * "Win32.SystemEnclosure.SerialNumber"; the Win32Value string equals the class name.
 */
using TerminalService.Sdk.Attributes;

namespace TerminalService.Sdk.Models.Devices
{
    [Win32Value("SystemEnclosure")]
    public class SystemEnclosure : BaseDeviceData
    {
        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public string LockPresent { get; set; }

        public string SerialNumber { get; set; }

        public string SMBIOSAssetTag { get; set; }

        public string SecurityStatus { get; set; }
    }
}
