// Stand-in for the configuration classes of Microsoft.Web.Administration (see ServerManager.cs): sections, elements,
// attributes and collections of an applicationHost.config/web.config-style XML file, without the IIS schema. A section
// read at a location also sees what its parent paths' locations and the server level set: an attribute it does not set
// comes from the nearest of them that does, and a collection lists the inherited entries first, then its own. Writes go
// only into the location's own element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// 1 つの構成ファイル (applicationHost.config または web.config)
    /// </summary>
    public sealed class Configuration
    {
        private readonly string path;
        private readonly XDocument document;

        internal Configuration(string path, bool mustExist)
        {
            this.path = path;
            document = (mustExist || File.Exists(path)) ? XDocument.Load(path) : new XDocument(new XElement("configuration"));
        }

        /// <summary>
        /// 全体 (location なし) のセクションを返します。
        /// </summary>
        /// <param name="sectionPath">セクションのパス (例: system.webServer/staticContent)</param>
        public ConfigurationSection GetSection(string sectionPath)
        {
            return GetSection(sectionPath, null);
        }

        /// <summary>
        /// 指定した location のセクションを返します。無い要素は作られ、CommitChanges で書き込まれます。
        /// </summary>
        /// <param name="sectionPath">セクションのパス</param>
        /// <param name="locationPath">location のパス (例: Default Web Site/app)</param>
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            XElement parent = document.Root;
            // 親パスの location (近い順)、最後にサーバー全体から引き継ぐ要素
            List<XElement> inherited = new List<XElement>();
            if (!string.IsNullOrEmpty(locationPath))
            {
                parent = FindLocations(locationPath).FirstOrDefault();
                if (parent == null)
                {
                    parent = new XElement("location", new XAttribute("path", locationPath));
                    document.Root.Add(parent);
                }
                string parentPath = locationPath.Trim('/');
                while (parentPath.Contains("/"))
                {
                    parentPath = parentPath.Substring(0, parentPath.LastIndexOf('/'));
                    inherited.AddRange(FindLocations(parentPath));
                }
                inherited.Add(document.Root);
            }
            foreach (string name in sectionPath.Split('/'))
            {
                parent = ConfigurationElement.Child(parent, name);
                inherited = inherited.Select(e => e.Element(name)).Where(e => e != null).ToList();
            }
            return new ConfigurationSection(parent, inherited);
        }

        /// <summary>
        /// location のパスの一覧を返します。
        /// </summary>
        public string[] GetLocationPaths()
        {
            return document.Root.Elements("location").Select(e => (string)e.Attribute("path") ?? string.Empty).Distinct().ToArray();
        }

        /// <summary>
        /// 指定したパスの location を削除します。
        /// </summary>
        /// <param name="locationPath">location のパス</param>
        public void RemoveLocationPath(string locationPath)
        {
            FindLocations(locationPath).Remove();
        }

        internal void Save()
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            document.Save(path);
        }

        private List<XElement> FindLocations(string locationPath)
        {
            string wanted = locationPath.Trim('/');
            return document.Root.Elements("location")
                .Where(e => string.Equals(((string)e.Attribute("path") ?? string.Empty).Trim('/'), wanted, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }
    }

    /// <summary>
    /// 構成セクション
    /// </summary>
    public sealed class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement element, List<XElement> inherited) : base(element, inherited)
        {
        }
    }

    /// <summary>
    /// 構成要素 (XML 要素 1 つ)。属性値は文字列で返します。
    /// </summary>
    public class ConfigurationElement
    {
        internal readonly XElement Element;

        // 引き継ぐ親の要素 (近い順)
        internal readonly List<XElement> Inherited;

        // Attributes IIS's schema types as flags, read as their number (by name: IIS's documented values).
        private static readonly Dictionary<string, Dictionary<string, int>> Flags = new Dictionary<string, Dictionary<string, int>>
        {
            { "sslFlags", new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { { "None", 0 }, { "Ssl", 8 }, { "SslNegotiateCert", 32 }, { "SslRequireCert", 64 }, { "SslMapCert", 128 }, { "Ssl128", 256 } } },
        };

        internal ConfigurationElement(XElement element) : this(element, new List<XElement>())
        {
        }

        internal ConfigurationElement(XElement element, List<XElement> inherited)
        {
            Element = element;
            Inherited = inherited;
        }

        /// <summary>属性値 (無い属性は null)</summary>
        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { SetAttributeValue(attributeName, value); }
        }

        /// <summary>要素のタグ名</summary>
        public string ElementTagName
        {
            get { return Element.Name.LocalName; }
        }

        /// <summary>子要素 (無いものは作られます)</summary>
        public ConfigurationChildElementCollection ChildElements
        {
            get { return new ConfigurationChildElementCollection(Element); }
        }

        /// <summary>
        /// 属性を返します。
        /// </summary>
        public ConfigurationAttribute GetAttribute(string attributeName)
        {
            return new ConfigurationAttribute(GetAttributeValue(attributeName));
        }

        /// <summary>
        /// 属性値を返します (無い属性は親から引き継ぎ、どこにも無ければ null)。
        /// </summary>
        public object GetAttributeValue(string attributeName)
        {
            string text = new[] { Element }.Concat(Inherited).Select(e => (string)e.Attribute(attributeName)).FirstOrDefault(v => v != null);
            Dictionary<string, int> names;
            int number;
            if (text != null && Flags.TryGetValue(attributeName, out names) && !int.TryParse(text, out number))
            {
                return text.Split(',').Sum(name => names[name.Trim()]);
            }
            return text;
        }

        /// <summary>
        /// 属性値を設定します (bool は true/false、数値はインバリアントカルチャの文字列で書きます)。
        /// </summary>
        public void SetAttributeValue(string attributeName, object value)
        {
            string text;
            if (value is bool)
            {
                text = (bool)value ? "true" : "false";
            }
            else
            {
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            Element.SetAttributeValue(attributeName, text);
        }

        /// <summary>
        /// この要素自身のコレクションを返します。
        /// </summary>
        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(Element, Inherited);
        }

        /// <summary>
        /// 指定した名前の子要素のコレクションを返します。
        /// </summary>
        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return new ConfigurationElementCollection(Child(Element, collectionName),
                Inherited.Select(e => e.Element(collectionName)).Where(e => e != null).ToList());
        }

        internal static XElement Child(XElement parent, string name)
        {
            XElement child = parent.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                parent.Add(child);
            }
            return child;
        }
    }

    /// <summary>
    /// 構成属性
    /// </summary>
    public sealed class ConfigurationAttribute
    {
        private readonly object value;

        internal ConfigurationAttribute(object value)
        {
            this.value = value;
        }

        /// <summary>属性値</summary>
        public object Value
        {
            get { return value; }
        }
    }

    /// <summary>
    /// 子要素の一覧
    /// </summary>
    public sealed class ConfigurationChildElementCollection
    {
        private readonly XElement parent;

        internal ConfigurationChildElementCollection(XElement parent)
        {
            this.parent = parent;
        }

        /// <summary>指定した名前の子要素 (無いものは作られます)</summary>
        public ConfigurationElement this[string elementName]
        {
            get { return new ConfigurationElement(ConfigurationElement.Child(parent, elementName)); }
        }
    }

    /// <summary>
    /// 構成要素のコレクション。項目は、コレクション要素ごとに決まったタグ名 (既定は add) の子要素です。
    /// 引き継いだ項目 (遠い親から順) の後に自身の項目が並びます。追加は自身の要素にだけ書きます。
    /// </summary>
    public sealed class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        // Item tag names of the collections the callers use that are not "add" (IIS takes them from its schema).
        private static readonly Dictionary<string, string> ItemNames = new Dictionary<string, string>
        {
            { "sites", "site" },
            { "bindings", "binding" },
            { "staticContent", "mimeMap" },
        };

        internal ConfigurationElementCollection(XElement element) : base(element)
        {
        }

        internal ConfigurationElementCollection(XElement element, List<XElement> inherited) : base(element, inherited)
        {
        }

        /// <summary>項目数</summary>
        public int Count
        {
            get { return AllItems.Count(); }
        }

        private IEnumerable<XElement> Items
        {
            get
            {
                string itemName;
                if (!ItemNames.TryGetValue(Element.Name.LocalName, out itemName))
                {
                    itemName = "add";
                }
                return Element.Elements(itemName);
            }
        }

        private IEnumerable<XElement> AllItems
        {
            get
            {
                return Enumerable.Reverse(Inherited).SelectMany(e => new ConfigurationElementCollection(e).Items).Concat(Items);
            }
        }

        /// <summary>
        /// まだコレクションに入っていない新しい要素を作ります。
        /// </summary>
        /// <param name="elementTagName">タグ名</param>
        public ConfigurationElement CreateElement(string elementTagName)
        {
            return new ConfigurationElement(new XElement(elementTagName));
        }

        /// <summary>
        /// 要素を末尾に加えます。
        /// </summary>
        public ConfigurationElement Add(ConfigurationElement element)
        {
            Element.Add(element.Element);
            return element;
        }

        /// <summary>
        /// 要素を指定した位置に加えます。
        /// </summary>
        public ConfigurationElement AddAt(int index, ConfigurationElement element)
        {
            XElement next = Items.Skip(index).FirstOrDefault();
            if (next == null)
            {
                Element.Add(element.Element);
            }
            else
            {
                next.AddBeforeSelf(element.Element);
            }
            return element;
        }

        /// <summary>
        /// 項目を順に返します。
        /// </summary>
        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            return AllItems.Select(e => new ConfigurationElement(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
