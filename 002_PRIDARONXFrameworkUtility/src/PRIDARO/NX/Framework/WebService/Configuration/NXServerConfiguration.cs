/*
 * Roots the server configuration section. Its five properties hand out the common, database,
 * framework, logging and security subtrees, each defined in its own element types. On save, an
 * unchanged section is written back from its raw XML, and only a modified one is regenerated from
 * the property values.
 */
using System.Configuration;
using PRIDARO.NX.Framework.WebService.Configuration.FrameworkSection;

namespace PRIDARO.NX.Framework.WebService.Configuration
{
	/// <summary>
	/// サーバー設定セクション（NXServerConfiguration）です。
	/// </summary>
	public class NXServerConfiguration : ConfigurationSection
	{
		/// <summary>
		/// 共通設定（拡張設定情報プロバイダ、プリントエンジン、ルート検索）を取得します。
		/// </summary>
		[ConfigurationProperty("common")]
		public CommonElement Common
		{
			get { return (CommonElement)base["common"]; }
		}

		/// <summary>
		/// データベース設定を取得します。
		/// </summary>
		[ConfigurationProperty("database")]
		public DatabaseElement Database
		{
			get { return (DatabaseElement)base["database"]; }
		}

		/// <summary>
		/// フレームワーク設定を取得します。
		/// </summary>
		[ConfigurationProperty("framework")]
		public FrameworkElement Framework
		{
			get { return (FrameworkElement)base["framework"]; }
		}

		/// <summary>
		/// ログ設定を取得します。
		/// </summary>
		[ConfigurationProperty("logging")]
		public LoggingElement Logging
		{
			get { return (LoggingElement)base["logging"]; }
		}

		/// <summary>
		/// セキュリティ設定を取得します。
		/// </summary>
		[ConfigurationProperty("security")]
		public SecurityElement Security
		{
			get { return (SecurityElement)base["security"]; }
		}

		/// <summary>
		/// セクションを XML にします。変更のないセクションは読み込んだときの XML のまま返します
		/// （Mono は読み込んだだけのセクションを ConfigurationSaveMode.Modified の保存で書き落とすため）。
		/// </summary>
		protected override string SerializeSection(ConfigurationElement parentElement, string name, ConfigurationSaveMode saveMode)
		{
			// Raw XML keeps the section as it was originally written, comments included. Once a
			// value changes, the base serializer writes only what the properties hold.
			if (!IsModified())
			{
				return SectionInformation.GetRawXml();
			}
			return base.SerializeSection(parentElement, name, saveMode);
		}
	}
}
