// Stand-in for Windows Management Instrumentation (WMI), which Mono does not implement: only the
// members that WelveVio.HardWare calls. WMI is the Windows host's and is not rebuilt here; the
// instances come from the XML file that the environment variable WMI_DATA names. Each child of its
// root element is one instance: the element's name is the WMI class and its attributes are the
// properties, e.g. <Win32_Processor Name="Intel(R) Core(TM) i5" />. No file gives no instances.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace System.Management
{
    public class SelectQuery
    {
        public string ClassName;
        public string[] SelectedProperties;

        public SelectQuery(string className, string condition, string[] selectedProperties)
        {
            ClassName = className;
            SelectedProperties = selectedProperties;
        }

        /// <summary>
        /// Reads "select * from Class" or "select A, B from Class".
        /// </summary>
        internal SelectQuery(string query)
        {
            Match m = Regex.Match(query, @"^\s*select\s+(.+?)\s+from\s+(\S+)", RegexOptions.IgnoreCase);
            ClassName = m.Groups[2].Value;
            string fields = m.Groups[1].Value.Trim();
            SelectedProperties = fields == "*" ? new string[0] : fields.Split(',');
        }
    }

    public class ManagementObjectSearcher
    {
        public SelectQuery Query { get; set; }

        public ManagementObjectSearcher()
        {
        }

        public ManagementObjectSearcher(string query)
        {
            Query = new SelectQuery(query);
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementBaseObject> found = new List<ManagementBaseObject>();
            string path = Environment.GetEnvironmentVariable("WMI_DATA");
            if (string.IsNullOrEmpty(path) || !IO.File.Exists(path))
            {
                return new ManagementObjectCollection(found);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            string className = Query.ClassName.Trim();
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || !string.Equals(node.Name, className, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                PropertyDataCollection properties = new PropertyDataCollection();
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (Query.SelectedProperties == null || Query.SelectedProperties.Length == 0
                        || Array.Exists(Query.SelectedProperties, p => string.Equals(p.Trim(), attr.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        properties.Add(new PropertyData(attr.Name, attr.Value));
                    }
                }
                found.Add(new ManagementBaseObject(properties));
            }
            return new ManagementObjectCollection(found);
        }
    }

    public class ManagementObjectCollection
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            this.items = items;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(items);
        }

        public class ManagementObjectEnumerator
        {
            private readonly List<ManagementBaseObject> items;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> items)
            {
                this.items = items;
            }

            public ManagementBaseObject Current
            {
                get { return items[index]; }
            }

            public bool MoveNext()
            {
                index++;
                return index < items.Count;
            }
        }
    }

    public class ManagementBaseObject
    {
        public PropertyDataCollection Properties { get; }

        internal ManagementBaseObject(PropertyDataCollection properties)
        {
            Properties = properties;
        }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> items = new List<PropertyData>();

        internal void Add(PropertyData item)
        {
            items.Add(item);
        }

        /// <summary>
        /// A property that the instance lacks has a null Value.
        /// </summary>
        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData found = items.Find(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
                return found ?? new PropertyData(propertyName, null);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class PropertyData
    {
        public string Name { get; }
        public object Value { get; }

        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }
}
