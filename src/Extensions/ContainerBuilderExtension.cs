/*
 * Registers the SDK in an Autofac container. It fills a fresh configuration through the caller's
 * delegate, then registers the RabbitMQ module and a terminal module holding that configuration.
 */
using Autofac;
using System;
using TerminalService.Sdk.Interfaces;
using TerminalService.Sdk.Models;
using TerminalService.Sdk.RabbitMQ;

namespace TerminalService.Sdk.Extensions
{
    public static class ContainerBuilderExtension
    {
        public static ContainerBuilder AddTerminalService(this ContainerBuilder builder, Action<ITerminalServiceConfiguration> terminalServiceConfiguration)
        {
            var configuration = new TerminalServiceConfiguration();

            // The delegate runs immediately, so its values are fixed before either module is
            // registered.
            terminalServiceConfiguration(configuration);
            builder.RegisterModule<RabbitMQClientModule>();
            builder.RegisterModule(new TerminalServiceModule { Configuration = configuration });

            return builder;
        }
    }
}
