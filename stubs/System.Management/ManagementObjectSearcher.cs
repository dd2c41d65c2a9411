// Stand-in for WMI, which Mono does not implement: answers "SELECT * FROM <Class>" with the
// instances in wmi/<Class>.json (a JSON array of objects) in the program's base folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public IEnumerable<ManagementBaseObject> Get()
        {
            var className = _query.Split(' ').Last();
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi", className + ".json");

            if (!File.Exists(path))
            {
                return Enumerable.Empty<ManagementBaseObject>();
            }

            return JArray.Parse(File.ReadAllText(path)).Children<JObject>()
                .Select(instance => new ManagementBaseObject(instance.Properties()
                    .Select(property => new PropertyData(property.Name, property.Value.ToObject<object>()))
                    .ToList()))
                .ToList();
        }

        public void Dispose()
        {
        }
    }
}
