/*
 * RabbitMQ settings received from the connect call. As an IConfigurationService it feeds
 * BusRabbitMQ, which uses host, port, virtual host, credentials and client name.
 * ConnectWithMqAsync consumes the queue named by ClientName.
 */
using MessageBusClient;
using TerminalService.Sdk.RabbitMQ.Models;

namespace TerminalService.Sdk.Models.Terminals
{
    public class ConnectDTO : IConfigurationService
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string VHost { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ClientName { get; set; }
        public bool UseCryptoMessage { get; set; }
        public CryptoProperty CryptoProperty { get; set; }
        public string ApplicationId { get; set; }
    }
}
