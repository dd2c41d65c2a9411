/*
 * Names message-bus methods; EnumMember gives their snake_case wire strings, which
 * EnumExtensions.GetValue reads.
 */
using System.Runtime.Serialization;

namespace TerminalService.Sdk.Enums
{
    public enum MqMessageMethod
    {
        [EnumMember(Value = "create_task")] CreateTask,
        [EnumMember(Value = "update_config")] UpdateConfig
    }
}
