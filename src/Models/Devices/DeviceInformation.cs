/*
 * Processor and enclosure data; either is null when WMI returns no instance.
 */
namespace TerminalService.Sdk.Models.Devices
{
    public class DeviceInformation
    {
        public Processor Processor { get; set; }
        public SystemEnclosure SystemEnclosure { get; set; }
    }
}
