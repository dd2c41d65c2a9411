/*
 * Task states; TerminalClient sends the member name, such as "InProcess", as the status.
 */
namespace TerminalService.Sdk.Enums
{
    public enum TerminalTaskStatus
    {
        InProcess,
        Success,
        Failed,
        Created
    }
}
