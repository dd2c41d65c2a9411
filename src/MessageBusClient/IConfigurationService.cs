/*
 * Read-only connection and encryption settings for the message bus client; CryptoProperty
 * accompanies the UseCryptoMessage flag.
 */
using TerminalService.Sdk.RabbitMQ.Models;

namespace MessageBusClient
{
    public interface IConfigurationService
    {
        string Host { get; }
        int Port { get; }
        string VHost { get; }
        string UserName { get; }
        string Password { get; }
        string ClientName { get; }
        bool UseCryptoMessage { get; }
        CryptoProperty CryptoProperty { get; }
        string ApplicationId { get; }
    }
}
