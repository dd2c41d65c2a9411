/*
 * Empty base type that GetDeviceInformation requires of every type it fills.
 */
namespace TerminalService.Sdk.Models.Devices
{
    public abstract class BaseDeviceData
    {
    }
}
