// Stand-in for the sites, applications and virtual directories of Microsoft.Web.Administration (see ServerManager.cs):
// views on the <site>, <application> and <virtualDirectory> elements of system.applicationHost/sites.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// 起動状態
    /// </summary>
    public enum ObjectState
    {
        Starting = 0,
        Started = 1,
        Stopping = 2,
        Stopped = 3,
        Unknown = 4,
    }

    /// <summary>
    /// サイトの一覧
    /// </summary>
    public sealed class SiteCollection : IEnumerable<Site>
    {
        private readonly ServerManager manager;
        private readonly XElement sites;

        internal SiteCollection(ServerManager manager, XElement sites)
        {
            this.manager = manager;
            this.sites = sites;
        }

        /// <summary>サイト数</summary>
        public int Count
        {
            get { return sites.Elements("site").Count(); }
        }

        /// <summary>指定した位置のサイト</summary>
        public Site this[int index]
        {
            get { return new Site(manager, sites.Elements("site").ElementAt(index)); }
        }

        /// <summary>指定した名前のサイト (無ければ null)</summary>
        public Site this[string name]
        {
            get
            {
                XElement site = sites.Elements("site").FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
                return site == null ? null : new Site(manager, site);
            }
        }

        /// <summary>
        /// サイトを作ります (ルートアプリケーションと、指定したポートの http バインド)。ID は最大の ID + 1 です。
        /// </summary>
        /// <param name="name">サイト名</param>
        /// <param name="physicalPath">ルートの物理パス</param>
        /// <param name="port">ポート</param>
        public Site Add(string name, string physicalPath, int port)
        {
            long id = sites.Elements("site").Select(e => (long?)e.Attribute("id") ?? 0).DefaultIfEmpty(0).Max() + 1;
            XElement site = new XElement("site",
                new XAttribute("name", name),
                new XAttribute("id", id),
                new XElement("application", new XAttribute("path", "/"),
                    new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath))),
                new XElement("bindings",
                    new XElement("binding", new XAttribute("protocol", "http"), new XAttribute("bindingInformation", "*:" + port.ToString(CultureInfo.InvariantCulture) + ":"))));
            XElement last = sites.Elements("site").LastOrDefault();
            if (last == null)
            {
                sites.AddFirst(site);
            }
            else
            {
                last.AddAfterSelf(site);
            }
            return new Site(manager, site);
        }

        /// <summary>
        /// サイトを順に返します。
        /// </summary>
        public IEnumerator<Site> GetEnumerator()
        {
            return sites.Elements("site").Select(e => new Site(manager, e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// サイト
    /// </summary>
    public sealed class Site
    {
        private readonly ServerManager manager;
        private readonly XElement element;

        internal Site(ServerManager manager, XElement element)
        {
            this.manager = manager;
            this.element = element;
        }

        /// <summary>サイト名</summary>
        public string Name
        {
            get { return (string)element.Attribute("name"); }
        }

        /// <summary>サイト ID</summary>
        public long Id
        {
            get { return (long?)element.Attribute("id") ?? 0; }
        }

        /// <summary>IIS 起動時にサイトを開始するか</summary>
        public bool ServerAutoStart
        {
            get { return (bool?)element.Attribute("serverAutoStart") ?? true; }
            set { element.SetAttributeValue("serverAutoStart", value ? "true" : "false"); }
        }

        /// <summary>アプリケーションの一覧</summary>
        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(manager, element); }
        }

        /// <summary>
        /// サイトを開始します (CommitChanges で書き込まれます)。
        /// </summary>
        public ObjectState Start()
        {
            // As with pools, this stub only marks the site element with a state attribute that
            // CommitChanges writes out, whereas IIS starts the site at run time immediately.
            element.SetAttributeValue("state", ObjectState.Started.ToString());
            return ObjectState.Started;
        }

        /// <summary>
        /// サイトを停止します (CommitChanges で書き込まれます)。
        /// </summary>
        public ObjectState Stop()
        {
            element.SetAttributeValue("state", ObjectState.Stopped.ToString());
            return ObjectState.Stopped;
        }
    }

    /// <summary>
    /// サイトのアプリケーションの一覧
    /// </summary>
    public sealed class ApplicationCollection : IEnumerable<Application>
    {
        private readonly ServerManager manager;
        private readonly XElement site;

        internal ApplicationCollection(ServerManager manager, XElement site)
        {
            this.manager = manager;
            this.site = site;
        }

        /// <summary>指定したパスのアプリケーション (無ければ null)</summary>
        public Application this[string path]
        {
            get
            {
                XElement app = site.Elements("application").FirstOrDefault(e => string.Equals((string)e.Attribute("path"), path, StringComparison.OrdinalIgnoreCase));
                return app == null ? null : new Application(manager, app);
            }
        }

        /// <summary>
        /// アプリケーションを作ります (物理パスを持つルート仮想ディレクトリ付き)。
        /// </summary>
        /// <param name="path">アプリケーションのパス (例: /app)</param>
        /// <param name="physicalPath">物理パス</param>
        public Application Add(string path, string physicalPath)
        {
            XElement app = new XElement("application", new XAttribute("path", path),
                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath)));
            XElement last = site.Elements("application").LastOrDefault();
            if (last == null)
            {
                site.AddFirst(app);
            }
            else
            {
                last.AddAfterSelf(app);
            }
            return new Application(manager, app);
        }

        /// <summary>
        /// 指定した位置のアプリケーションを削除します。
        /// </summary>
        public void RemoveAt(int index)
        {
            site.Elements("application").ElementAt(index).Remove();
        }

        /// <summary>
        /// アプリケーションを順に返します。
        /// </summary>
        public IEnumerator<Application> GetEnumerator()
        {
            return site.Elements("application").Select(e => new Application(manager, e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// アプリケーション
    /// </summary>
    public sealed class Application
    {
        private readonly ServerManager manager;
        private readonly XElement element;

        internal Application(ServerManager manager, XElement element)
        {
            this.manager = manager;
            this.element = element;
        }

        /// <summary>アプリケーションのパス</summary>
        public string Path
        {
            get { return (string)element.Attribute("path"); }
        }

        /// <summary>アプリケーションプール名 (無ければサイト、サイト一覧の applicationDefaults の値)</summary>
        public string ApplicationPoolName
        {
            get
            {
                return (string)element.Attribute("applicationPool")
                    ?? (string)element.Parent.Element("applicationDefaults")?.Attribute("applicationPool")
                    ?? (string)element.Parent.Parent?.Element("applicationDefaults")?.Attribute("applicationPool")
                    ?? string.Empty;
            }
            set { element.SetAttributeValue("applicationPool", value); }
        }

        /// <summary>仮想ディレクトリの一覧</summary>
        public VirtualDirectoryCollection VirtualDirectories
        {
            get { return new VirtualDirectoryCollection(element); }
        }

        /// <summary>
        /// アプリケーションの物理フォルダにある web.config の構成を返します。
        /// </summary>
        public Configuration GetWebConfiguration()
        {
            // Only the web.config in the root virtual directory's expanded physical folder is
            // opened, and its sections inherit nothing from applicationHost.config, whereas IIS
            // merges the whole configuration hierarchy down to the application's path.
            string physicalPath = Environment.ExpandEnvironmentVariables(VirtualDirectories["/"].PhysicalPath);
            return manager.GetWebConfiguration(physicalPath);
        }
    }

    /// <summary>
    /// 仮想ディレクトリの一覧
    /// </summary>
    public sealed class VirtualDirectoryCollection : IEnumerable<VirtualDirectory>
    {
        private readonly XElement application;

        internal VirtualDirectoryCollection(XElement application)
        {
            this.application = application;
        }

        /// <summary>仮想ディレクトリ数</summary>
        public int Count
        {
            get { return application.Elements("virtualDirectory").Count(); }
        }

        /// <summary>指定した位置の仮想ディレクトリ</summary>
        public VirtualDirectory this[int index]
        {
            get { return new VirtualDirectory(application.Elements("virtualDirectory").ElementAt(index)); }
        }

        /// <summary>指定したパスの仮想ディレクトリ (無ければ null。"" はルートの "/")</summary>
        public VirtualDirectory this[string path]
        {
            get
            {
                string wanted = path == string.Empty ? "/" : path;
                XElement dir = application.Elements("virtualDirectory").FirstOrDefault(e => string.Equals((string)e.Attribute("path"), wanted, StringComparison.OrdinalIgnoreCase));
                return dir == null ? null : new VirtualDirectory(dir);
            }
        }

        /// <summary>
        /// 仮想ディレクトリを順に返します。
        /// </summary>
        public IEnumerator<VirtualDirectory> GetEnumerator()
        {
            return application.Elements("virtualDirectory").Select(e => new VirtualDirectory(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// 仮想ディレクトリ
    /// </summary>
    public sealed class VirtualDirectory
    {
        private readonly XElement element;

        internal VirtualDirectory(XElement element)
        {
            this.element = element;
        }

        /// <summary>仮想ディレクトリのパス</summary>
        public string Path
        {
            get { return (string)element.Attribute("path"); }
        }

        /// <summary>物理パス</summary>
        public string PhysicalPath
        {
            get { return (string)element.Attribute("physicalPath"); }
        }
    }
}
