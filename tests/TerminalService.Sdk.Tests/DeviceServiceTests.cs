/*
 * Checks DeviceService against prepared WMI data and the real network interfaces. The constructor,
 * which xUnit runs before each test, writes two processor instances and a null enclosure entry.
 * The tests expect only the first processor to be read, flattened keys such as
 * "Win32.Processor.Name" with string values, and a GUID that is stable yet changes once enclosure
 * data appears.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using TerminalService.Sdk.Extensions;
using TerminalService.Sdk.Interfaces;
using TerminalService.Sdk.Models.Devices;
using Xunit;

namespace TerminalService.Sdk.Tests
{
    public class DeviceServiceTests
    {
        private readonly IDeviceService _service = StandIn.Container().Resolve<IDeviceService>();

        public DeviceServiceTests()
        {
            StandIn.WriteWmi("Win32_Processor", "[{\"Name\":\"Test CPU\",\"MaxClockSpeed\":3000,\"Unknown\":1},{\"Name\":\"Second\"}]");
            StandIn.WriteWmi("Win32_SystemEnclosure", null);
        }

        [Fact]
        public void DeviceInformationComesFromWmi()
        {
            Assert.Equal("Test CPU", _service.GetDeviceInformation<Processor>().Name);

            var information = _service.GetAllDeviceInformation();
            Assert.Null(information.SystemEnclosure);

            var dictionary = information.ToDictionary();
            Assert.Equal("Test CPU", dictionary["Win32.Processor.Name"]);
            Assert.Equal("3000", dictionary["Win32.Processor.MaxClockSpeed"]);
            Assert.DoesNotContain(dictionary.Keys, key => key.StartsWith("Win32.SystemEnclosure."));
            Assert.Equal(dictionary.OrderBy(pair => pair.Key), information.ToKeyValuePairs().OrderBy(pair => pair.Key));
        }

        [Fact]
        public void DeviceIdentityFollowsTheDevice()
        {
            // Reads each interface's MAC as colon-free uppercase hex, the same format
            // PhysicalAddress.ToString gives, so the chosen address can be found among them.
            var addresses = Directory.GetDirectories("/sys/class/net")
                .Select(folder => File.ReadAllText(Path.Combine(folder, "address")).Trim().Replace(":", "").ToUpperInvariant());
            var mac = _service.TryGetMacAddress();
            Assert.Matches("^[0-9A-F]{12}$", mac);
            Assert.Contains(mac, addresses);
            Assert.NotEqual("000000000000", mac);

            var guid = _service.TryGetDeviceGuid();
            Assert.NotEqual(Guid.Empty, guid);
            Assert.Equal(guid, _service.TryGetDeviceGuid());

            StandIn.WriteWmi("Win32_SystemEnclosure", "[{\"SerialNumber\":\"SN-1\"}]");
            // The added serial number changes the hashed text, so the GUID must differ.
            Assert.NotEqual(guid, _service.TryGetDeviceGuid());

            // Administrator rights are expected exactly when running as root.
            Assert.Equal(Environment.UserName == "root", _service.CheckAccessToProcess());
        }
    }
}
