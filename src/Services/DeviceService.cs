/*
 * Reads hardware data from WMI and derives a device identity from it. GetDeviceInformation copies
 * the first WMI instance's properties onto a new object of the requested type. TryGetDeviceGuid
 * hashes the flattened processor and enclosure data together with the MAC address, so the GUID
 * changes whenever any of that data changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Serilog;
using TerminalService.Sdk.Extensions;
using TerminalService.Sdk.Interfaces;
using TerminalService.Sdk.Models.Devices;

namespace TerminalService.Sdk.Services
{
    public class DeviceService : IDeviceService
    {
        private readonly ILogger _logger;

        public DeviceService(ILogger logger)
        {
            _logger = logger;
        }

        public DeviceInformation GetAllDeviceInformation()
        {
            return new DeviceInformation
            {
                Processor = GetDeviceInformation<Processor>(),
                SystemEnclosure = GetDeviceInformation<SystemEnclosure>()
            };
        }

        public TEntity GetDeviceInformation<TEntity>() where TEntity : BaseDeviceData
        {
            using var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_{typeof(TEntity).GetAttrValueOrName()}");
            // Only the first instance is used, so a second processor is ignored; no instance at
            // all gives null.
            var instance = searcher.Get().Cast<ManagementBaseObject>().FirstOrDefault();

            if (instance == null) return null;

            var values = instance.Properties.Cast<PropertyData>()
                .Select(property => new KeyValuePair<string, object>(property.Name, property.Value))
                .ToList();

            // Activator.CreateInstance needs a public parameterless constructor on TEntity.
            return Activator.CreateInstance<TEntity>().ApplyDiffValue(values);
        }

        public bool CheckAccessToProcess()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public string TryGetMacAddress()
        {
            // Takes the first interface that is up and not loopback, in system order.
            // PhysicalAddress.ToString gives bare uppercase hex such as 001A2B3C4D5E, and when no
            // interface qualifies the result is an empty string.
            return NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up &&
                                                    networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ?.GetPhysicalAddress().ToString() ?? string.Empty;
        }

        public Guid TryGetDeviceGuid()
        {
            try
            {
                // Entries look like "Win32.Processor.Name=Test CPU", with the MAC appended last,
                // all joined by ";". MD5's 16-byte digest is exactly what the Guid constructor
                // needs. Any failure is logged and gives Guid.Empty.
                var information = GetAllDeviceInformation().ToDictionary()
                    .Select(pair => $"{pair.Key}={pair.Value}")
                    .Concat(new[] { TryGetMacAddress() });

                using var md5 = MD5.Create();
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(string.Join(";", information))));
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "[{Client}] {ExceptionMessage}", nameof(DeviceService), ex.Message);
                return Guid.Empty;
            }
        }
    }
}
