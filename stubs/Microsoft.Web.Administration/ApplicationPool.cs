// Stand-in for the application pools of Microsoft.Web.Administration (see ServerManager.cs): views on the <add>
// elements of system.applicationHost/applicationPools; a pool's started/stopped state is its "state" attribute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// アプリケーションプールの一覧
    /// </summary>
    public sealed class ApplicationPoolCollection : IEnumerable<ApplicationPool>
    {
        private readonly XElement pools;

        internal ApplicationPoolCollection(XElement pools)
        {
            this.pools = pools;
        }

        /// <summary>指定した名前のアプリケーションプール (無ければ null)</summary>
        public ApplicationPool this[string name]
        {
            get
            {
                XElement pool = pools.Elements("add").FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
                return pool == null ? null : new ApplicationPool(pool);
            }
        }

        /// <summary>
        /// アプリケーションプールを作ります。
        /// </summary>
        /// <param name="name">アプリケーションプール名</param>
        public ApplicationPool Add(string name)
        {
            XElement pool = new XElement("add", new XAttribute("name", name));
            pools.Add(pool);
            return new ApplicationPool(pool);
        }

        /// <summary>
        /// 指定した位置のアプリケーションプールを削除します。
        /// </summary>
        public void RemoveAt(int index)
        {
            pools.Elements("add").ElementAt(index).Remove();
        }

        /// <summary>
        /// アプリケーションプールを順に返します。
        /// </summary>
        public IEnumerator<ApplicationPool> GetEnumerator()
        {
            return pools.Elements("add").Select(e => new ApplicationPool(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// アプリケーションプール
    /// </summary>
    public sealed class ApplicationPool
    {
        private readonly XElement element;

        internal ApplicationPool(XElement element)
        {
            this.element = element;
        }

        /// <summary>アプリケーションプール名</summary>
        public string Name
        {
            get { return (string)element.Attribute("name"); }
        }

        /// <summary>.NET のバージョン (無ければ applicationPoolDefaults の値)</summary>
        public string ManagedRuntimeVersion
        {
            get
            {
                return (string)element.Attribute("managedRuntimeVersion")
                    ?? (string)element.Parent.Element("applicationPoolDefaults")?.Attribute("managedRuntimeVersion")
                    ?? string.Empty;
            }
            set { element.SetAttributeValue("managedRuntimeVersion", value); }
        }

        /// <summary>起動状態 (state 属性。無ければ開始)</summary>
        public ObjectState State
        {
            get
            {
                ObjectState state;
                // A missing or unparseable state attribute reads as Started in this stub, whereas
                // IIS reports the pool's actual run-time state from its process manager.
                return Enum.TryParse((string)element.Attribute("state"), out state) ? state : ObjectState.Started;
            }
        }

        /// <summary>
        /// アプリケーションプールを開始します (CommitChanges で書き込まれます)。
        /// </summary>
        public ObjectState Start()
        {
            // Only the state attribute changes here, and it reaches the file when CommitChanges
            // saves it; IIS instead starts the pool at run time straight away, with no commit.
            element.SetAttributeValue("state", ObjectState.Started.ToString());
            return ObjectState.Started;
        }

        /// <summary>
        /// アプリケーションプールを停止します (CommitChanges で書き込まれます)。
        /// </summary>
        public ObjectState Stop()
        {
            element.SetAttributeValue("state", ObjectState.Stopped.ToString());
            return ObjectState.Stopped;
        }
    }
}
