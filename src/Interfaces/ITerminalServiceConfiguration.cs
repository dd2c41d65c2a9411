/*
 * Settings read by TerminalClient. Server prefixes every endpoint, DeviceGuid and ComponentKey
 * fill path segments, and ComponentToken becomes the Component-Token header.
 */
using System;
using System.Collections.Generic;

namespace TerminalService.Sdk.Interfaces
{
    /// <summary>
    /// Configuration for Terminal Service
    /// </summary>
    public interface ITerminalServiceConfiguration
    {
        string Server { get; set; }
        Guid DeviceGuid { get; set; }
        string ComponentKey { get; set; }
        Dictionary<string, object> Attributes { get; set; }
        string ComponentToken { get; set; }
        bool UseDefaultAttributes { get; set; }
    }
}
