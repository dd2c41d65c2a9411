/*
 * Attribute holding a string that replaces a type or property name when attribute keys are built.
 */
using System;

namespace TerminalService.Sdk.Attributes
{
    public class Win32ValueAttribute : Attribute
    {
        public Win32ValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
