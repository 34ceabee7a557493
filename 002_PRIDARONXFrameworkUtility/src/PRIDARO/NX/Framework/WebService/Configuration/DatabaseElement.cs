/*
 * Describes the database part of the server configuration: which connection is the default, how
 * updates are retried, the named connections and the SQL resource settings. Each property reads
 * its child element by the name given in its ConfigurationProperty. The nested elements and
 * collections are defined in their own types.
 */
using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration
{
	/// <summary>
	/// データベース設定要素です。
	/// </summary>
	public class DatabaseElement : ConfigurationElement
	{
		/// <summary>
		/// 既定の接続を取得します。
		/// </summary>
		[ConfigurationProperty("defaultConnection")]
		public DefaultConnectionElement DefaultConnection
		{
			get { return (DefaultConnectionElement)base["defaultConnection"]; }
		}

		/// <summary>
		/// アップデート時のリトライ設定を取得します。
		/// </summary>
		[ConfigurationProperty("retryOnUpdate")]
		public RetryOnUpdateElement RetryOnUpdate
		{
			get { return (RetryOnUpdateElement)base["retryOnUpdate"]; }
		}

		/// <summary>
		/// 接続設定のコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("connections")]
		public ConnectionElementCollection Connections
		{
			get { return (ConnectionElementCollection)base["connections"]; }
		}

		/// <summary>
		/// SQLリソース設定のコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("sqlResources")]
		public SqlResourceSettingElementCollection SqlResources
		{
			get { return (SqlResourceSettingElementCollection)base["sqlResources"]; }
		}
	}

	/// <summary>
	/// 既定の接続設定要素です。
	/// </summary>
	public class DefaultConnectionElement : ConfigurationElement
	{
		/// <summary>
		/// 既定の接続名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("connectionName")]
		public string ConnectionName
		{
			// A plain string. Nothing in this type checks it against the connectionName values in
			// DatabaseElement.Connections.
			get { return (string)base["connectionName"]; }
			set { base["connectionName"] = value; }
		}
	}

	/// <summary>
	/// アップデート時のリトライ設定要素です。
	/// </summary>
	public class RetryOnUpdateElement : ConfigurationElement
	{
		/// <summary>
		/// リトライ間隔を取得または設定します。
		/// </summary>
		[ConfigurationProperty("interval", DefaultValue = 100)]
		public int Interval
		{
			// When the interval attribute is absent the getter returns 100, and Count likewise
			// falls back to 3. No range is enforced, so zero or negative values pass through as
			// written.
			get { return (int)base["interval"]; }
			set { base["interval"] = value; }
		}

		/// <summary>
		/// リトライ回数を取得または設定します。
		/// </summary>
		[ConfigurationProperty("count", DefaultValue = 3)]
		public int Count
		{
			get { return (int)base["count"]; }
			set { base["count"] = value; }
		}
	}
}
