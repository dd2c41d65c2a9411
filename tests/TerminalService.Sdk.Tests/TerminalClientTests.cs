/*
 * Checks ITerminalClient calls against the live server. Each test instance gets a fresh device
 * Guid, and the client is resolved with that Guid. A test calls a client method, then reads the
 * stored terminal or task back through StandIn.Get and compares it. The terminal path includes the
 * same Guid, so each test reads only its own records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json.Linq;
using TerminalService.Sdk.Enums;
using TerminalService.Sdk.Interfaces;
using Xunit;

namespace TerminalService.Sdk.Tests
{
    public class TerminalClientTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own device.
        /// </summary>
        private readonly Guid _device = Guid.NewGuid();
        private readonly ITerminalClient _client;
        private readonly List<KeyValuePair<string, string>> _attributes = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("Color", "Red")
        };

        public TerminalClientTests()
        {
            _client = StandIn.Container(configuration => configuration.DeviceGuid = _device).Resolve<ITerminalClient>();
        }

        [Fact]
        public async Task ConnectPutsTheAttributes()
        {
            var connect = await _client.ConnectAsync(_attributes);

            // ClientName is the device Guid followed by "." and the ComponentKey "tests" set in
            // StandIn.Container.
            Assert.Equal($"{_device}.tests", connect.ClientName);
            Assert.Equal(5672, connect.Port);
            Assert.Equal("guest", connect.UserName);
            // Connect attributes are stored under components, keyed by component key, in the order
            // they were sent.
            Assert.Equal("Red", StandIn.Get($"/api/v1/terminals/{_device}")["components"]["tests"][0]["Value"]);
        }

        [Fact]
        public async Task ConnectWithAWrongTokenThrowsAtOnce()
        {
            // Only the token differs from a working client, so the failure can come only from the
            // server rejecting it.
            var client = StandIn.Container(configuration => configuration.ComponentToken = "wrong").Resolve<ITerminalClient>();
            var started = DateTime.UtcNow;

            await Assert.ThrowsAsync<HttpRequestException>(() => client.ConnectAsync(_attributes));
            // A client that kept waiting or retrying for five seconds or more fails here, even if
            // it threw in the end.
            Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(5));
        }

        [Fact]
        public async Task AttributesAndConfigAreKept()
        {
            await _client.UpdateAttributesAsync(_attributes);
            await _client.UpdateConfigAsync(new { Volume = 7 });

            var terminal = StandIn.Get($"/api/v1/terminals/{_device}");
            Assert.Equal("Color", terminal["attributes"][0]["Key"]);
            // The config entry is keyed by the component key "tests", not by a property of the
            // posted object.
            Assert.Equal("tests", terminal["configs"][0]["Key"]);
            Assert.Equal(7, terminal["configs"][0]["Data"]["Volume"]);
        }

        [Fact]
        public async Task TaskUpdatesAreKept()
        {
            // A real temp file is needed, because the server is expected to keep only its name and
            // to store its text as fileText.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "report");
            var withResult = Guid.NewGuid();
            var statusOnly = Guid.NewGuid();

            await _client.TryUpdateTaskAsync(withResult, TerminalTaskStatus.Success, new { Done = true }, file);
            // No result and no file are sent, so fileName comes back null (checked below).
            await _client.TryUpdateTaskAsync(statusOnly, TerminalTaskStatus.Failed);

            var task = StandIn.Get($"/api/v1/tasks/{withResult}");
            Assert.Equal("Success", task["status"]);
            // result is stored as a JSON string, so it is parsed a second time to read Done.
            Assert.True((bool)JToken.Parse((string)task["result"])["Done"]);
            Assert.Equal(Path.GetFileName(file), task["fileName"]);
            Assert.Equal("report", task["fileText"]);

            task = StandIn.Get($"/api/v1/tasks/{statusOnly}");
            Assert.Equal("Failed", task["status"]);
            Assert.Null((string)task["fileName"]);
        }

        [Fact]
        public async Task CoordinatesComeFromIpApi()
        {
            var (lat, lon) = await _client.GetCoordinatesAsync();

            // Each coordinate must lie within 0.0001 of the expected value on either side.
            Assert.InRange(lat, 55.7558 - 0.0001, 55.7558 + 0.0001);
            Assert.InRange(lon, 37.6173 - 0.0001, 37.6173 + 0.0001);
        }
    }
}
