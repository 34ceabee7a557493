// Stand-in for the IIS management API Microsoft.Web.Administration (IIS and its assembly cannot be had off Windows).
// Only the members the management tools call, written from those callers. It works on an applicationHost.config-style
// XML file whose path the environment variable NX_IIS_APPHOST_CONFIG names (unset: inetsrv/config/applicationHost.config
// under Environment.SpecialFolder.System); an application's web configuration is the web.config in its physical folder.
// The started/stopped state of sites and pools, which IIS keeps at run time, is kept in the file as a "state" attribute.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// IIS の構成 (applicationHost.config) を読み書きする管理クラス(代替実装)
    /// </summary>
    public sealed class ServerManager : IDisposable
    {
        /// <summary>applicationHost.config のパスを示す環境変数名</summary>
        internal const string ConfigPathVariable = "NX_IIS_APPHOST_CONFIG";

        private readonly Configuration appHost;
        private readonly Dictionary<string, Configuration> webConfigs = new Dictionary<string, Configuration>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 構成ファイルを読み込みます。
        /// </summary>
        public ServerManager()
        {
            string path = Environment.GetEnvironmentVariable(ConfigPathVariable);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "inetsrv"), "config"), "applicationHost.config");
            }
            appHost = new Configuration(path, true);
        }

        /// <summary>サイトの一覧</summary>
        public SiteCollection Sites
        {
            get { return new SiteCollection(this, appHost.GetSection("system.applicationHost/sites").Element); }
        }

        /// <summary>アプリケーションプールの一覧</summary>
        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(appHost.GetSection("system.applicationHost/applicationPools").Element); }
        }

        /// <summary>
        /// applicationHost.config の構成を返します。
        /// </summary>
        public Configuration GetApplicationHostConfiguration()
        {
            return appHost;
        }

        /// <summary>
        /// 変更を構成ファイル (applicationHost.config と開いた web.config) に書き込みます。
        /// </summary>
        public void CommitChanges()
        {
            appHost.Save();
            foreach (Configuration config in webConfigs.Values)
            {
                config.Save();
            }
        }

        /// <summary>
        /// 書き込んでいない変更を破棄します。
        /// </summary>
        public void Dispose()
        {
            webConfigs.Clear();
        }

        /// <summary>
        /// 物理フォルダの web.config の構成を返します(同じフォルダには同じ構成)。
        /// </summary>
        internal Configuration GetWebConfiguration(string folder)
        {
            string path = Path.Combine(folder, "web.config");
            Configuration config;
            if (!webConfigs.TryGetValue(path, out config))
            {
                config = new Configuration(path, false);
                webConfigs.Add(path, config);
            }
            return config;
        }
    }
}
