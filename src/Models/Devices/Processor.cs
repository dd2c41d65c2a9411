/*
 * Processor data whose non-null properties ObjectExtension.ToDictionary turns into keys such as
 * "Win32.Processor.Name"; every value is a string, MaxClockSpeed included.
 */
using TerminalService.Sdk.Attributes;

namespace TerminalService.Sdk.Models.Devices
{
    [Win32Value("Processor")]
    public class Processor : BaseDeviceData
    {
        public string Caption { get; set; }
        public string DeviceID { get; set; }

        public string Manufacturer { get; set; }

        public string MaxClockSpeed { get; set; }

        public string Name { get; set; }

        public string SocketDesignation { get; set; }
    }
}
