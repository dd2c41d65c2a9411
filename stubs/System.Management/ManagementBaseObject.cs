// Stand-in for WMI, which Mono does not implement: one instance of a WMI class.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementBaseObject
    {
        public ManagementBaseObject(List<PropertyData> properties)
        {
            Properties = properties;
        }

        public List<PropertyData> Properties { get; }
    }
}
