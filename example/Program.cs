/*
 * Connects one terminal component using four command-line arguments: server, device GUID,
 * component key and token. It answers each "echo" task as completed with its own payload and
 * prints configuration updates. Both handlers are registered before ConnectWithMqAsync, so the
 * first delivered message finds them.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json;
using TerminalService.Sdk.Enums;
using TerminalService.Sdk.Extensions;
using TerminalService.Sdk.Interfaces;

namespace Example
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var service = new ContainerBuilder().AddTerminalService(configuration =>
            {
                // Fewer than four arguments throw IndexOutOfRangeException, and a malformed second
                // argument makes Guid.Parse throw FormatException.
                configuration.Server = args[0];
                configuration.DeviceGuid = Guid.Parse(args[1]);
                configuration.ComponentKey = args[2];
                configuration.ComponentToken = args[3];
            }).Build().Resolve<ITerminalService>();

            service.SubscribeTaskCreated<object>("echo", async task =>
            {
                Console.WriteLine($"Task {task.Id}: {JsonConvert.SerializeObject(task.Payload)}");
                await service.TaskCompleteAsync(task.Id, TerminalTaskStatus.Success, task.Payload);
            });
            service.SubscribeUpdateConfiguration<object>(configuration =>
                Console.WriteLine($"Configuration: {JsonConvert.SerializeObject(configuration)}"));

            await service.ConnectWithMqAsync();
            Console.WriteLine("Connected. Enter stops.");
            Console.ReadLine();
        }
    }
}
