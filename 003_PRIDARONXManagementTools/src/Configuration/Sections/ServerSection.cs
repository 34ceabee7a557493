/*
 * Is the top-level editable view of an NXServerConfiguration, grouping the framework, common,
 * security, database and logging sections. The constructor builds every section from one root
 * instance, and SetConfiguration walks them in the same order to write edits back into a root.
 * Each child reads and writes its own part of the root.
 */
using System.ComponentModel;
using PRIDARO.NX.Framework.WebService.Configuration;

namespace PRIDARO.NX.Management.Tools.Configuration.Sections
{

    /// <summary>
    /// サーバ設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class ServerSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("フレームワークの通信設定など")]
        public FrameworkSection Framework { get; set; }

        [Category("NXServerConfiguration"), Description("拡張設定情報やプリントエンジンの選択など")]
        public CommonSection Common { get; set; }

        [Category("NXServerConfiguration"), Description("暗号化プロバイダの選択など")]
        public SecuritySection Security { get; set; }

        [Category("NXServerConfiguration"), Description("データベースの接続設定など")]
        public DatabaseSection Database { get; set; }

        [Category("NXServerConfiguration"), Description("ログの出力設定など")]
        public LoggingSection Logging { get; set; }

        /// <summary>
        /// Every section is built eagerly from the same root, so all properties are non-null after
        /// construction unless replaced later.
        /// </summary>
        internal ServerSection(NXServerConfiguration rootConfig)
        {
            this.Framework = new FrameworkSection(rootConfig);
            this.Common = new CommonSection(rootConfig);
            this.Security = new SecuritySection(rootConfig);
            this.Database = new DatabaseSection(rootConfig);
            this.Logging = new LoggingSection(rootConfig);
        }

        /// <summary>
        /// Delegates to each section in construction order. A section replaced with null through
        /// its public setter would throw here.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {

            ((INXConfigSection)this.Framework).SetConfiguration(rootConfig);
            ((INXConfigSection)this.Common).SetConfiguration(rootConfig);
            ((INXConfigSection)this.Security).SetConfiguration(rootConfig);
            ((INXConfigSection)this.Database).SetConfiguration(rootConfig);
            ((INXConfigSection)this.Logging).SetConfiguration(rootConfig);

        }

        string INXConfigSection.GetKeyPropertyString()
        {

            // The root view has no key property, so null is returned.
            return null;
        }
    }
}
