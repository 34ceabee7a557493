/*
 * Maps one database connection entry in configuration: its name, data provider and connection
 * string. It also defines the collection that identifies those entries by connectionName, the one
 * required attribute.
 */
using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration
{
	/// <summary>
	/// DB接続設定要素です。
	/// </summary>
	public class ConnectionElement : ConfigurationElement
	{
		/// <summary>
		/// 接続名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("connectionName", IsKey = true, IsRequired = true)]
		public string ConnectionName
		{
			get { return (string)base["connectionName"]; }
			set { base["connectionName"] = value; }
		}

		/// <summary>
		/// データプロバイダ名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("dataProvider")]
		public string DataProvider
		{
			get { return (string)base["dataProvider"]; }
			set { base["dataProvider"] = value; }
		}

		/// <summary>
		/// 接続文字列を取得または設定します。
		/// </summary>
		[ConfigurationProperty("connectionString")]
		public string ConnectionString
		{
			get { return (string)base["connectionString"]; }
			set { base["connectionString"] = value; }
		}
	}

	/// <summary>
	/// DB接続設定のコレクションです（キーは接続名）。
	/// </summary>
	public class ConnectionElementCollection : NXConfigurationElementCollection<ConnectionElement>
	{
		/// <summary>
		/// 要素のキー（接続名）を返します。
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// The connection name is the collection key, so looking up or removing an entry by
			// name goes through this value.
			return ((ConnectionElement)element).ConnectionName;
		}
	}
}
