/*
 * Autofac module registering the SDK's services around Configuration, which must be set before
 * Load runs. Apart from TerminalService, the services get a new instance per resolve.
 */
using Autofac;
using Clients.General.HttpClient;
using Serilog;
using TerminalService.Sdk.Clients;
using TerminalService.Sdk.Interfaces;
using TerminalService.Sdk.Services;

namespace TerminalService.Sdk
{
    public class TerminalServiceModule : Module
    {
        public ITerminalServiceConfiguration Configuration { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterInstance(Configuration).As<ITerminalServiceConfiguration>();
            // Log.Logger is read at each resolve. PreserveExistingDefaults keeps an earlier
            // ILogger registration as the default.
            builder.Register(_ => Log.Logger).As<ILogger>().PreserveExistingDefaults();
            builder.RegisterType<HttpClientFabric>();
            builder.RegisterType<FileSystemService>().As<IFileSystemService>();
            builder.RegisterType<DeviceService>().As<IDeviceService>();
            builder.RegisterType<TerminalClient>().As<ITerminalClient>();
            builder.RegisterType<Services.TerminalService>().As<ITerminalService>().SingleInstance();
        }
    }
}
