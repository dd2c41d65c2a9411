/*
 * Each Create call builds a new BusRabbitMQ, and so a new connection and channel.
 */
using MessageBusClient;

namespace TerminalService.Sdk.RabbitMQ
{
    public class RabbitMqFabric
    {
        public IBusRabbitMQ Create(IConfigurationService configuration)
        {
            return new BusRabbitMQ(configuration);
        }
    }
}
