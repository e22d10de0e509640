// Stand-in for WMI, the Windows management service, which System.Management asks and which these
// machines lack (Mono does not implement it). It holds only what TELVAREN.Tools.InformationHelper
// calls, and answers from what this machine has: Win32_NetworkAdapter gives one instance per
// network interface of /sys/class/net, with its MACAddress (none for an interface without an
// address). A class it has nothing for gives no instances, and an object it has nothing for gives
// WMI's not-found error. Property names match without regard to case, as in WMI.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class PropertyData
    {
        public object Value { get; private set; }

        internal PropertyData(object value)
        {
            Value = value;
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> Properties = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        internal void Add(string name, object value)
        {
            Properties[name] = new PropertyData(value);
        }

        public PropertyData this[string name]
        {
            get
            {
                PropertyData data;
                if (!Properties.TryGetValue(name, out data)) throw new ManagementException("Not found ");
                return data;
            }
        }

        internal bool Matches(string name, string value)
        {
            PropertyData data;
            return Properties.TryGetValue(name, out data) && data.Value != null && data.Value.ToString() == value;
        }
    }

    public class ManagementObject
    {
        private readonly string Path;

        public PropertyDataCollection Properties { get; private set; }

        /// <summary>
        /// An object by its path: CLASS.KEY="VALUE"[,KEY="VALUE"...].
        /// </summary>
        public ManagementObject(string path)
        {
            Path = path;
            Properties = new PropertyDataCollection();
        }

        public object this[string name]
        {
            get { return Properties[name].Value; }
        }

        /// <summary>
        /// Takes the properties of the instance of the path's class that has the path's key values.
        /// </summary>
        public void Get()
        {
            int dot = Path.IndexOf('.');
            string[] keys = dot < 0 ? new string[0] : Path.Substring(dot + 1).Split(',');
            foreach (ManagementObject instance in new ManagementClass(dot < 0 ? Path : Path.Substring(0, dot)).GetInstances())
            {
                if (keys.All(k => k.Contains("=") && instance.Properties.Matches(k.Split('=')[0].Trim(), k.Substring(k.IndexOf('=') + 1).Trim().Trim('"'))))
                {
                    Properties = instance.Properties;
                    return;
                }
            }
            throw new ManagementException("Not found ");
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> Objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            Objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return Objects.GetEnumerator();
        }
    }

    public class ManagementClass
    {
        private readonly string ClassName;

        public ManagementClass(string path)
        {
            ClassName = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            var instances = new List<ManagementObject>();
            if (string.Equals(ClassName, "Win32_NetworkAdapter", StringComparison.OrdinalIgnoreCase) && Directory.Exists("/sys/class/net"))
            {
                foreach (string device in Directory.GetDirectories("/sys/class/net").OrderBy(d => d, StringComparer.Ordinal))
                {
                    string file = System.IO.Path.Combine(device, "address");
                    string address = File.Exists(file) ? File.ReadAllText(file).Trim().ToUpperInvariant() : "";
                    var adapter = new ManagementObject(ClassName);
                    // WMI gives no MACAddress for an adapter without one; the loopback's is all zeros.
                    adapter.Properties.Add("MACAddress", address.Trim('0', ':') == "" ? null : address);
                    instances.Add(adapter);
                }
            }
            return new ManagementObjectCollection(instances);
        }
    }
}
