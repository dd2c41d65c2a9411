/*
 * Autofac module registering RabbitMqFabric as one shared instance, which TerminalService takes.
 */
using Autofac;

namespace TerminalService.Sdk.RabbitMQ
{
    public class RabbitMQClientModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<RabbitMqFabric>().SingleInstance();
        }
    }
}
