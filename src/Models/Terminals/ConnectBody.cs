/*
 * Request body holding terminal attributes as string key/value pairs.
 */
using System.Collections.Generic;

namespace TerminalService.Sdk.Models.Terminals
{
    public class ConnectBody
    {
        public List<KeyValuePair<string, string>> Attributes { get; set; }
    }
}
