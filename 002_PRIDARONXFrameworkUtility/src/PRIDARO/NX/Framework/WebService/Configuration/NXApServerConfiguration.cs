using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration
{
	/// <summary>
	/// このAPサーバーの設定セクション（NXApServerConfiguration）です。
	/// </summary>
	public class NXApServerConfiguration : ConfigurationSection
	{
		/// <summary>
		/// このAPサーバーの設定（キーと値）を取得します。
		/// </summary>
		[ConfigurationProperty("apServer")]
		public KeyValueConfigurationCollection ApServerElementCollection
		{
			get { return (KeyValueConfigurationCollection)base["apServer"]; }
		}

		/// <summary>
		/// セクションを XML にします。変更のないセクションは読み込んだときの XML のまま返します
		/// （Mono は読み込んだだけのセクションを ConfigurationSaveMode.Modified の保存で書き落とすため）。
		/// </summary>
		protected override string SerializeSection(ConfigurationElement parentElement, string name, ConfigurationSaveMode saveMode)
		{
			if (!IsModified())
			{
				return SectionInformation.GetRawXml();
			}
			return base.SerializeSection(parentElement, name, saveMode);
		}
	}
}
