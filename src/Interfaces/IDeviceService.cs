using System;
using TerminalService.Sdk.Models.Devices;

namespace TerminalService.Sdk.Interfaces
{
    /// <summary>
    /// TEntity is constrained to BaseDeviceData, the same base that ObjectExtension turns into
    /// Win32.* attribute keys.
    /// </summary>
    public interface IDeviceService
    {
        DeviceInformation GetAllDeviceInformation();
        TEntity GetDeviceInformation<TEntity>() where TEntity : BaseDeviceData;

        bool CheckAccessToProcess();

        /// <summary>
        /// Gets the MAC address of the machine.
        /// </summary>
        /// <returns>Physical or Joined MAC address if exist; empty string if not exist</returns>
        string TryGetMacAddress();

        /// <summary>
        /// Generate device guid using all information its host
        /// </summary>
        /// <returns>Guid hash algorithm</returns>
        Guid TryGetDeviceGuid();
    }
}
