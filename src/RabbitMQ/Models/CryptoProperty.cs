/*
 * Empty type that ConnectDTO carries as its CryptoProperty value.
 */
namespace TerminalService.Sdk.RabbitMQ.Models
{
    public class CryptoProperty
    {
    }
}
