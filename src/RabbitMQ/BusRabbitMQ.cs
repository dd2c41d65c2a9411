/*
 * Opens one RabbitMQ connection and one channel when constructed. IsConnected reports whether that
 * connection is still open, and Client exposes the channel for consuming.
 */
using MessageBusClient;
using RabbitMQ.Client;

namespace TerminalService.Sdk.RabbitMQ
{
    public class BusRabbitMQ : IBusRabbitMQ
    {
        private readonly IConnection _connection;

        public BusRabbitMQ(IConfigurationService configuration)
        {
            var factory = new ConnectionFactory
            {
                HostName = configuration.Host,
                Port = configuration.Port,
                VirtualHost = configuration.VHost,
                UserName = configuration.UserName,
                Password = configuration.Password,
                ClientProvidedName = configuration.ClientName
            };

            // CreateConnection throws when the broker is unreachable, so construction fails rather
            // than yielding a closed bus.
            _connection = factory.CreateConnection();
            Client = _connection.CreateModel();
        }

        public bool IsConnected => _connection.IsOpen;
        public IModel Client { get; }
    }
}
