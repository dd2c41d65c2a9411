/*
 * Checks ITerminalService against the live server using one device Guid per test instance,
 * resolved through the Service helper with fixed configured attributes. Connect and update tests
 * read the result back with Kept. Messaging tests first register handlers that complete a
 * TaskCompletionSource, then call ConnectWithMqAsync, and only then post to the server, so the
 * handler is in place when the message arrives. Await bounds every wait at five seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json.Linq;
using TerminalService.Sdk.Enums;
using TerminalService.Sdk.Interfaces;
using TerminalService.Sdk.Models.Terminals;
using Xunit;

namespace TerminalService.Sdk.Tests
{
    public class TerminalServiceTests
    {
        private readonly Guid _device = Guid.NewGuid();

        [Fact]
        public async Task ConnectSendsDeviceAndConfiguredAttributes()
        {
            // Writes one Win32_Processor entry, which the test expects to show up as the attribute
            // Win32.Processor.Name when default attributes are on.
            StandIn.WriteWmi("Win32_Processor", "[{\"Name\":\"Test CPU\"}]");

            await Service(true).ConnectAsync();
            // Turns the stored Key/Value pairs into a dictionary. A repeated key would make
            // ToDictionary throw.
            var attributes = Kept()["components"]["tests"].ToDictionary(pair => (string)pair["Key"], pair => (string)pair["Value"]);
            Assert.Equal("Test CPU", attributes["Win32.Processor.Name"]);
            // Room is configured as the int 12 and comes back as the string "12". Empty has a null
            // value and must not be sent.
            Assert.Equal("12", attributes["Room"]);
            Assert.False(attributes.ContainsKey("Empty"));

            // With default attributes off, the list must be exactly ["Room"], so the second
            // connect replaces the stored attributes rather than merging them.
            await Service(false).ConnectAsync();
            Assert.Equal(new[] { "Room" }, Kept()["components"]["tests"].Select(pair => (string)pair["Key"]));
        }

        [Fact]
        public async Task TasksReachTheirHandler()
        {
            var service = Service();
            var received = new TaskCompletionSource<TerminalTask<Settings>>();
            // TrySetResult ignores any later delivery instead of throwing on a completed source.
            service.SubscribeTaskCreated<Settings>("print", task => received.TrySetResult(task));
            await service.ConnectWithMqAsync();

            // Posted first, with a method that has no handler. If it reached the "print" handler,
            // received would hold "skip" and the check on Name would fail.
            StandIn.Post($"/api/v1/terminals/{_device}/components/tests/tasks", new { method = "other", payload = new { Name = "skip" } });
            var id = StandIn.Post($"/api/v1/terminals/{_device}/components/tests/tasks", new { method = "print", payload = new { Name = "hello" } });

            // The handler runs when the message arrives, so the test blocks here, for at most five
            // seconds.
            var created = Await(received);
            Assert.Equal(Guid.Parse(id), created.Id);
            Assert.Equal("hello", created.Payload.Name);
        }

        [Fact]
        public async Task ConfigurationUpdatesReachEverySubscription()
        {
            var service = Service();
            var current = new Settings { Volume = 1, Name = "old" };
            var updated = new TaskCompletionSource<Settings>();
            var applied = new TaskCompletionSource<Settings>();
            var values = new TaskCompletionSource<Settings>();
            // There are three subscription forms. The first gets a fresh Settings object. The
            // second gets the object from its factory with the update applied. The third gets the
            // same instance the factory returns, updated in place.
            service.SubscribeUpdateConfiguration<Settings>(settings => updated.TrySetResult(settings));
            service.SubscribeUpdateConfiguration(() => new Settings { Name = "old" }, settings => applied.TrySetResult(settings));
            service.SubscribeUpdateConfigurationValue(() => current, settings => values.TrySetResult(settings));
            await service.ConnectWithMqAsync();

            // The update carries only Volume. Name must stay "old", so fields missing from the
            // message keep their existing values.
            StandIn.Post($"/api/v1/terminals/{_device}/components/tests/configs", new { Volume = 5 });

            Assert.Equal(5, Await(updated).Volume);
            Assert.Equal(5, Await(applied).Volume);
            Assert.Equal("old", Await(applied).Name);
            // Same checks identity: the value handler gets the current object, not a copy.
            Assert.Same(current, Await(values));
            Assert.Equal(5, current.Volume);
            Assert.Equal("old", current.Name);
        }

        [Fact]
        public async Task TaskCompleteReportsTheResult()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "report");
            var id = Guid.NewGuid();

            // Same reporting path as the client test, this time through the service.
            await Service().TaskCompleteAsync(id, TerminalTaskStatus.Success, new { Done = true }, file);

            var task = StandIn.Get($"/api/v1/tasks/{id}");
            Assert.Equal("Success", task["status"]);
            Assert.True((bool)JToken.Parse((string)task["result"])["Done"]);
            Assert.Equal("report", task["fileText"]);
        }

        [Fact]
        public async Task AttributesAndConfigAreUpdated()
        {
            var service = Service();
            await service.UpdateAttributesAsync(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Color", "Blue") });
            await service.UpdateConfigAsync(new Settings { Volume = 3 });

            // Kept fetches the terminal again on every call, so each check sees the latest stored
            // state.
            Assert.Equal("Blue", Kept()["attributes"][0]["Value"]);
            Assert.Equal(3, Kept()["configs"][0]["Data"]["Volume"]);
        }

        private ITerminalService Service(bool useDefaultAttributes = false)
        {
            return StandIn.Container(configuration =>
            {
                configuration.DeviceGuid = _device;
                configuration.UseDefaultAttributes = useDefaultAttributes;
                // Room is an int, which tests conversion to a string. Empty is null, which tests
                // that null-valued attributes are dropped.
                configuration.Attributes = new Dictionary<string, object> { ["Room"] = 12, ["Empty"] = null };
            }).Resolve<ITerminalService>();
        }

        private JToken Kept()
        {
            return StandIn.Get($"/api/v1/terminals/{_device}");
        }

        private static T Await<T>(TaskCompletionSource<T> source)
        {
            // Wait returns false on timeout, which fails the test with this message instead of
            // blocking on Result. Calling Await again on a completed source returns at once.
            Assert.True(source.Task.Wait(TimeSpan.FromSeconds(5)), "no message within 5 s");
            return source.Task.Result;
        }

        public class Settings
        {
            /// <summary>
            /// Nullable, so a Settings object without a Volume holds null rather than 0.
            /// </summary>
            public int? Volume { get; set; }
            public string Name { get; set; }
        }
    }
}
