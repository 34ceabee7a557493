// Stand-in for WMI (System.Management) under Mono, whose own System.Management throws
// NotImplementedException. It answers the two classes the project reads, from this machine:
//   Win32_OperatingSystem               Caption (PRETTY_NAME of /etc/os-release), Version (kernel version)
//   Win32_NetworkAdapterConfiguration   IPEnabled, IPAddress, MACAddress, Description
//                                       (System.Net.NetworkInformation; loopback adapters left out)
// Queries are "SELECT * FROM class [WHERE property=value]". Only the members the project calls are here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// WMI の名前空間（このマシン）。
    /// </summary>
    public class ManagementScope
    {
        /// <summary>
        /// 名前空間のパスを指定して生成する。
        /// </summary>
        /// <param name="path">名前空間のパス（例: root\cimv2）。</param>
        public ManagementScope(string path)
        {
            Path = path;
        }

        /// <summary>
        /// 名前空間のパス。
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// 名前空間に接続する。このマシンの root\cimv2 のみ接続できる。
        /// </summary>
        public void Connect()
        {
            // Only the local root\cimv2 namespace is accepted, so a remote path such as
            // \\server\root\cimv2 fails, and with InvalidOperationException where
            // System.Management throws ManagementException.
            if (!string.Equals(Path.TrimStart('\\', '.'), @"root\cimv2", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("WMI 名前空間 " + Path + " に接続できません。");
            }
        }
    }

    /// <summary>
    /// WQL クエリ。
    /// </summary>
    public class ObjectQuery
    {
        /// <summary>
        /// クエリ文字列を指定して生成する。
        /// </summary>
        /// <param name="query">クエリ文字列。</param>
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        /// <summary>
        /// クエリ文字列。
        /// </summary>
        public string QueryString { get; private set; }
    }

    /// <summary>
    /// クエリでインスタンスを検索する。
    /// </summary>
    public class ManagementObjectSearcher
    {
        private static readonly Regex Wql = new Regex(
            @"^\s*select\s+\*\s+from\s+(?<cls>\w+)(\s+where\s+(?<prop>\w+)\s*=\s*(?<val>'[^']*'|""[^""]*""|\S+))?\s*$",
            RegexOptions.IgnoreCase);

        private readonly ObjectQuery query;

        /// <summary>
        /// 名前空間とクエリを指定して生成する。
        /// </summary>
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            // The scope is ignored and never connected, whereas the real searcher connects to it
            // when run.
            this.query = query;
        }

        /// <summary>
        /// クエリを実行する。
        /// </summary>
        /// <returns>条件に合うインスタンス。</returns>
        public ManagementObjectCollection Get()
        {
            // Only SELECT * with at most one property = value test is understood; any other WQL,
            // such as a column list, AND or LIKE, throws ArgumentException here.
            Match m = Wql.Match(query.QueryString);
            if (!m.Success)
            {
                throw new ArgumentException("WQL クエリが不正です: " + query.QueryString);
            }
            IEnumerable<ManagementObject> objects = Instances.Of(m.Groups["cls"].Value);
            if (m.Groups["prop"].Success)
            {
                string prop = m.Groups["prop"].Value;
                string val = m.Groups["val"].Value.Trim('\'', '"');
                objects = objects.Where(o => o.Properties[prop].Value != null
                    && string.Equals(o.Properties[prop].Value.ToString(), val, StringComparison.OrdinalIgnoreCase));
            }
            return new ManagementObjectCollection(objects.ToList());
        }
    }

    /// <summary>
    /// WMI クラス。
    /// </summary>
    public class ManagementClass : IDisposable
    {
        private readonly string className;

        /// <summary>
        /// クラス名を指定して生成する。
        /// </summary>
        /// <param name="path">クラス名（例: Win32_OperatingSystem）。</param>
        public ManagementClass(string path)
        {
            // Any namespace before the colon is dropped, so root\cimv2:Win32_OperatingSystem reads
            // this machine's instance whatever namespace it names.
            className = path.Substring(path.LastIndexOf(':') + 1);
        }

        /// <summary>
        /// クラスのインスタンスをすべて取得する。
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Instances.Of(className).ToList());
        }

        /// <summary>
        /// 破棄する。
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// WMI インスタンスの集まり。
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        /// <summary>
        /// 列挙子を返す。
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// 破棄する。
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// WMI インスタンス。
    /// </summary>
    public class ManagementObject : IDisposable
    {
        internal ManagementObject(Dictionary<string, object> values)
        {
            Properties = new PropertyDataCollection(values);
        }

        /// <summary>
        /// プロパティの値。
        /// </summary>
        /// <param name="propertyName">プロパティ名。</param>
        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }

        /// <summary>
        /// プロパティの集まり。
        /// </summary>
        public PropertyDataCollection Properties { get; private set; }

        /// <summary>
        /// 破棄する。
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// WMI インスタンスのプロパティの集まり。
    /// </summary>
    public class PropertyDataCollection
    {
        private readonly Dictionary<string, object> values;

        internal PropertyDataCollection(Dictionary<string, object> values)
        {
            this.values = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 名前でプロパティを取得する。ないときは例外。
        /// </summary>
        /// <param name="propertyName">プロパティ名。</param>
        public PropertyData this[string propertyName]
        {
            get
            {
                object value;
                if (!values.TryGetValue(propertyName, out value))
                {
                    // System.Management throws ManagementException for an unknown property; this
                    // stub throws ArgumentException.
                    throw new ArgumentException("プロパティ " + propertyName + " は見つかりません。");
                }
                return new PropertyData(propertyName, value);
            }
        }
    }

    /// <summary>
    /// WMI インスタンスのプロパティ。
    /// </summary>
    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// プロパティ名。
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// プロパティの値。
        /// </summary>
        public object Value { get; private set; }
    }

    /// <summary>
    /// このマシンから WMI インスタンスを作る。
    /// </summary>
    internal static class Instances
    {
        internal static IEnumerable<ManagementObject> Of(string className)
        {
            if (string.Equals(className, "Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                return new[] { OperatingSystem() };
            }
            if (string.Equals(className, "Win32_NetworkAdapterConfiguration", StringComparison.OrdinalIgnoreCase))
            {
                return NetworkAdapters();
            }
            // An unknown class gives ArgumentException here rather than the ManagementException of
            // System.Management.
            throw new ArgumentException("WMI クラス " + className + " は見つかりません。");
        }

        private static ManagementObject OperatingSystem()
        {
            string caption = null;
            if (File.Exists("/etc/os-release"))
            {
                foreach (string line in File.ReadAllLines("/etc/os-release"))
                {
                    if (line.StartsWith("PRETTY_NAME="))
                    {
                        // Caption stays null where /etc/os-release or its PRETTY_NAME line is
                        // absent.
                        caption = line.Substring("PRETTY_NAME=".Length).Trim('"');
                    }
                }
            }
            Dictionary<string, object> values = new Dictionary<string, object>();
            values["Caption"] = caption;
            values["Version"] = Environment.OSVersion.Version.ToString();
            return new ManagementObject(values);
        }

        private static IEnumerable<ManagementObject> NetworkAdapters()
        {
            List<ManagementObject> list = new List<ManagementObject>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                string[] addresses = nic.GetIPProperties().UnicastAddresses
                    .Select(a => a.Address)
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork || a.AddressFamily == AddressFamily.InterNetworkV6)
                    .Select(a => a.ToString().Split('%')[0])
                    .ToArray();
                bool ipEnabled = nic.OperationalStatus == OperationalStatus.Up && addresses.Length > 0;
                byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();

                Dictionary<string, object> values = new Dictionary<string, object>();
                values["Description"] = nic.Description;
                values["IPEnabled"] = ipEnabled;
                values["IPAddress"] = ipEnabled ? addresses : null;
                values["MACAddress"] = mac.Length == 0 ? null : string.Join(":", mac.Select(b => b.ToString("X2")).ToArray());
                list.Add(new ManagementObject(values));
            }
            return list;
        }
    }
}
