/*
 * Holds the database retry-on-update interval and count as two integers. The constructor copies
 * them from rootConfig.Database.RetryOnUpdate, and SetConfiguration copies them back unchanged. No
 * range check is made, so zero or negative values pass through.
 */
using System.ComponentModel;
using PRIDARO.NX.Framework.WebService.Configuration;

namespace PRIDARO.NX.Management.Tools.Configuration.Sections
{

    /// <summary>
    /// Nxスペースのデータベースアップデート時のリトライ設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class RetryOnUpdateSection : INXConfigSection
    {
        /// <summary>
        /// DefaultValue(100) and DefaultValue(3) below only mark designer defaults; the constructor
        /// sets the actual values from the configuration.
        /// </summary>
        [Category("NXServerConfiguration"), DefaultValue(100), Description("リトライ間隔を設定します。")]
        public int Interval { get; set; }

        [Category("NXServerConfiguration"), DefaultValue(3), Description("リトライ回数を設定します。")]
        public int Count { get; set; }

        internal RetryOnUpdateSection(NXServerConfiguration rootConfig)
        {
            this.Interval = rootConfig.Database.RetryOnUpdate.Interval;
            this.Count = rootConfig.Database.RetryOnUpdate.Count;
        }

        /// <summary>
        /// A plain two-field copy back into the same element the constructor read.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            rootConfig.Database.RetryOnUpdate.Interval = Interval;
            rootConfig.Database.RetryOnUpdate.Count = Count;
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }
    }
}
