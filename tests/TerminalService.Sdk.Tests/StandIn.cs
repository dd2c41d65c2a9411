/*
 * Holds the shared helpers that every test here uses against a live terminal server, whose address
 * and token come from the TERMINAL_SERVER and TERMINAL_TOKEN environment variables. Container
 * builds an Autofac container with that configuration. Get and Post call the server's HTTP API
 * directly so tests can check what it stored. WriteWmi places JSON files in a wmi folder beside
 * the test binaries.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TerminalService.Sdk.Extensions;
using TerminalService.Sdk.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TerminalService.Sdk.Tests
{
    public static class StandIn
    {
        public static readonly string Server = Environment.GetEnvironmentVariable("TERMINAL_SERVER");
        public static readonly string Token = Environment.GetEnvironmentVariable("TERMINAL_TOKEN");
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Defaults are set first and configure runs last, so a caller can override any of them,
        /// for example ComponentToken = "wrong". Without an override, every container gets a new
        /// random DeviceGuid.
        /// </summary>
        public static IContainer Container(Action<ITerminalServiceConfiguration> configure = null)
        {
            return new ContainerBuilder().AddTerminalService(configuration =>
            {
                configuration.Server = Server;
                configuration.DeviceGuid = Guid.NewGuid();
                configuration.ComponentKey = "tests";
                configuration.ComponentToken = Token;
                configure?.Invoke(configuration);
            }).Build();
        }

        public static JToken Get(string path)
        {
            // Path is joined to Server with no separator, so it must start with "/". Result blocks
            // until the response arrives, and a failed status throws.
            return JToken.Parse(Http.GetStringAsync(Server + path).Result);
        }

        public static string Post(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // Returns the response body whatever the status code. TasksReachTheirHandler parses
            // this body as the created task's Guid.
            return Http.PostAsync(Server + path, content).Result.Content.ReadAsStringAsync().Result;
        }

        public static void WriteWmi(string className, string json)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi", className + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            // Passing null removes a previously written file instead of writing an empty one.
            if (json == null) File.Delete(path);
            else File.WriteAllText(path, json);
        }
    }
}
