/*
 * Generic pair of a configuration key and its typed data.
 */
namespace TerminalService.Sdk.Models.Terminals
{
    public class UpdateConfig<T>
    {
        public string Key { get; set; }
        public T Data { get; set; }
    }
}
