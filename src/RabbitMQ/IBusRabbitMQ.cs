/*
 * Exposes a RabbitMQ channel and whether the connection is currently up.
 */
using RabbitMQ.Client;

namespace TerminalService.Sdk.RabbitMQ
{
    public interface IBusRabbitMQ
    {
        bool IsConnected { get; }
        IModel Client { get; }
    }
}
