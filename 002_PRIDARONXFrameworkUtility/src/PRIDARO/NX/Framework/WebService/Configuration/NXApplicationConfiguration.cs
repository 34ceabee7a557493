/*
 * Exposes the server application information as a key/value collection under the application
 * element. When the configuration is saved, an unchanged section keeps its XML exactly as it was
 * read.
 */
using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration
{
	/// <summary>
	/// サーバーアプリケーション情報の設定セクション（NXServerApplicationConfiguration）です。
	/// </summary>
	public class NXApplicationConfiguration : ConfigurationSection
	{
		/// <summary>
		/// サーバーアプリケーション情報（キーと値）を取得します。
		/// </summary>
		[ConfigurationProperty("application")]
		public KeyValueConfigurationCollection ApplicationElementCollection
		{
			get { return (KeyValueConfigurationCollection)base["application"]; }
		}

		/// <summary>
		/// セクションを XML にします。変更のないセクションは読み込んだときの XML のまま返します
		/// （Mono は読み込んだだけのセクションを ConfigurationSaveMode.Modified の保存で書き落とすため）。
		/// </summary>
		protected override string SerializeSection(ConfigurationElement parentElement, string name, ConfigurationSaveMode saveMode)
		{
			// IsModified becomes true once any value in the section changes. From then on the
			// section is rebuilt from its current values.
			if (!IsModified())
			{
				return SectionInformation.GetRawXml();
			}
			return base.SerializeSection(parentElement, name, saveMode);
		}
	}
}
