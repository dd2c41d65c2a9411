// Stand-in for WMI, which Mono does not implement: one property of a WMI instance.
namespace System.Management
{
    public class PropertyData
    {
        public PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }
}
