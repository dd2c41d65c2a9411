/*
 * A task as OnMessageReceived deserializes it: id, method name, typed payload.
 */
using System;

namespace TerminalService.Sdk.Models.Terminals
{
    public class TerminalTask<TPayload>
    {
        public Guid Id { get; set; }
        public string Method { get; set; }
        public TPayload Payload { get; set; }
    }
}
