/*
 * Opens one configuration file at a given path, keeps the loaded
 * System.Configuration.Configuration in a private field, and offers get/set pairs over it. Two
 * key/value sections are copied out to dictionaries and fully replaced from dictionaries. The
 * server section is wrapped in a ServerSection for editing and written back through
 * INXConfigSection.SetConfiguration. Setters change only the in-memory configuration, so Save or
 * SaveAs must be called afterwards to write anything to disk. Any failure while loading is
 * rethrown as a ConfigurationErrorsException that names the path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;

using PRIDARO.NX.Management.Tools.Properties;
using PRIDARO.NX.Framework.WebService.Configuration;
using PRIDARO.NX.Management.Tools.Configuration.Sections;

namespace PRIDARO.NX.Management.Tools.Configuration
{
    /// <summary>
    /// NX設定情報管理クラスです。
    /// </summary>
    public class NXConfigurationController
    {
        /// <summary>
        /// NX設定情報
        /// </summary>
        private System.Configuration.Configuration config;

        /// <summary>
        /// Assigned only after LoadConfiguration returns, so it always names a file that opened
        /// without error.
        /// </summary>
        public string FilePath { get; private set; }

        public NXConfigurationController(string filePath)
        {
            // Loading runs before FilePath is set, so a failed load throws out of the constructor
            // and no half-built controller is returned.
            LoadConfiguration(filePath);
            this.FilePath = filePath;
        }

        /// <summary>
        /// 指定したパスにある設定情報を開きます。 
        /// </summary>
        /// <param name="filePath">読み込むファイルパス。</param>
        private void LoadConfiguration(string filePath)
        {
            try
            {
                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = filePath;

                // ConfigurationUserLevel.None opens the mapped file as an application-level
                // configuration, with no per-user layer merged in.
                config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

                // セクションが見つからないと、キャストエラーになるため検証。
                config.Sections.Cast<ConfigurationSection>().Select(sec => sec.SectionInformation.Name).ToList();
            }
            catch (Exception ex)
            {
                // The original exception becomes the inner exception. This also covers errors
                // raised while enumerating the sections just above.
                throw new ConfigurationErrorsException(Utility.Format(Resources.LOAD_FAILED, filePath), ex);
            }
        }

        /// <summary>
        /// エラーとなっているリストをチェック
        /// </summary>
        /// <param name="section"></param>
        private static void CheckErrorList(ConfigurationSection section)
        {
            // Only the first collected error becomes the inner exception; the others are copied
            // into the array but not attached.
            if (section.ElementInformation.Errors.Count > 0)
            {
                var cnt = section.ElementInformation.Errors.Count;
                var exlist = new Exception[cnt];
                section.ElementInformation.Errors.CopyTo(exlist, 0);
                throw new ConfigurationErrorsException(Resources.INVALID_VALUE, exlist[0]);
            }
        }

        /// <summary>
        /// サーバー設定を取得します。
        /// </summary>
        /// <returns>サーバー設定のセクション。</returns>
        private NXServerConfiguration GetServerConfiguration()
        {
            // Because of the `as` cast, the result is null when the section is absent or is of
            // another type.
            return config.GetSection("NXServerConfiguration") as NXServerConfiguration;
        }

        /// <summary>
        /// 設定情報を保存します。
        /// </summary>
        public void Save()
        {
            // ConfigurationSaveMode.Modified writes only the values that changed since loading.
            // The false argument means unchanged sections are not forced out.
            config.Save(ConfigurationSaveMode.Modified, false);
        }

        /// <summary>
        ///  設定情報を別名で保存します。
        /// </summary>
        /// <param name="fileName"></param>
        public void SaveAs(string fileName)
        {
            // Uses the same save mode as Save, but writes to fileName instead of the file that was
            // loaded.
            config.SaveAs(fileName, ConfigurationSaveMode.Modified, false);
        }

        #region このAPサーバーの設定のセット/取得

        /// <summary>
        /// このAPサーバーの設定情報を取得します。
        /// </summary>
        /// <returns>このAPサーバーの設定で定義したKeyValuePairのリストを返します。</returns>
        public Dictionary<string, string> GetNXApServerConfiguration()
        {
            var section = config.GetSection("NXApServerConfiguration") as NXApServerConfiguration;
            var apConfig = new Dictionary<string, string>();

            // Dictionary.Add throws ArgumentException if a key appears twice in the section.
            foreach (KeyValueConfigurationElement item in section.ApServerElementCollection)
            {
                apConfig.Add(item.Key, item.Value);
            }

            return apConfig;

        }

        /// <summary>
        /// このAPサーバーの設定情報を保存します。
        /// </summary>
        /// <param name="newConfig">このAPサーバーの設定で定義したKeyValuePairのリスト</param>
        public void SetNXApServerConfiguration(Dictionary<string, string> newConfig)
        {
            var section = config.GetSection("NXApServerConfiguration") as NXApServerConfiguration;

            // Clearing first makes this a full replacement. For example, if the file holds keys
            // {A, B} and newConfig holds {B, C}, the section ends up as {B, C}.
            section.ApServerElementCollection.Clear();

            foreach (var key in newConfig.Keys)
            {
                section.ApServerElementCollection.Add(key, newConfig[key]);
            }

        }

        #endregion

        #region NXサーバーアプリケーション情報のセット/取得 

        /// <summary>
        /// NXサーバーアプリケーション情報を取得します。
        /// </summary>
        /// <returns>NXサーバーアプリケーション情報で定義したKeyValuePairのリストを返します。</returns>
        public Dictionary<string, string> GetNXServerApplicationConfiguration()
        {
            // Same copy-out pattern as GetNXApServerConfiguration, but applied to the application
            // section.
            var section = config.GetSection("NXServerApplicationConfiguration") as NXApplicationConfiguration;
            var apConfig = new Dictionary<string, string>();

            foreach (KeyValueConfigurationElement item in section.ApplicationElementCollection)
            {
                apConfig.Add(item.Key, item.Value);
            }

            return apConfig;

        }

        /// <summary>
        /// NXサーバーアプリケーション情報を保存します。
        /// </summary>
        /// <param name="newConfig">NXサーバーアプリケーション情報で定義したKeyValuePairのリスト</param>
        public void SetNXServerApplicationConfiguration(Dictionary<string, string> newConfig)
        {
            var section = config.GetSection("NXServerApplicationConfiguration") as NXApplicationConfiguration;

            // Full replacement, as in SetNXApServerConfiguration: keys missing from newConfig are
            // removed from the section.
            section.ApplicationElementCollection.Clear();

            foreach (var key in newConfig.Keys)
            {
                section.ApplicationElementCollection.Add(key, newConfig[key]);
            }

        }
        #endregion

        #region サーバー設定のセット/取得

        /// <summary>
        /// IISアプリケーションの設定を取得します。
        /// </summary>
        /// <returns>IISアプリケーションの設定セクション。</returns>
        public ServerSection GetNXServerConfiguration()
        {
            // The ServerSection is built from the current section contents. Edits made to it stay
            // outside the configuration until SetNXServerConfiguration is called.
            return new ServerSection(GetServerConfiguration());
        }

        /// <summary>
        /// IISアプリケーションの設定を保存します。
        /// </summary>
        /// <param name="rootConfig">IISアプリケーションの設定セクション</param>
        public void SetNXServerConfiguration(ServerSection rootConfig)
        {
            ((INXConfigSection)rootConfig).SetConfiguration(GetServerConfiguration());
        }
        #endregion
    }
}
