/*
 * Settings for connecting a terminal component. Attributes starts empty, and ConnectAsync merges
 * its values into the connect request. UseDefaultAttributes makes ConnectAsync add device data
 * first.
 */
using System;
using System.Collections.Generic;
using TerminalService.Sdk.Interfaces;

namespace TerminalService.Sdk.Models
{
    public class TerminalServiceConfiguration : ITerminalServiceConfiguration
    {
        public string Server { get; set; }
        public Guid DeviceGuid { get; set; }
        public string ComponentKey { get; set; }
        public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();
        public string ComponentToken { get; set; }
        public bool UseDefaultAttributes { get; set; }
    }
}
