/*
 * Maps named SQL resource settings. Each setting points to one resource for Oracle and one for SQL
 * Server, each given by resource name and assembly name. Settings are keyed by their required
 * name. The two per-product elements are empty subclasses of a shared base, so each child element
 * gets its own type while sharing both attributes.
 */
using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration
{
	/// <summary>
	/// SQLリソース設定要素です。
	/// </summary>
	public class SqlResourceSettingElement : ConfigurationElement
	{
		/// <summary>
		/// SQLリソース設定名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("name", IsKey = true, IsRequired = true)]
		public string Name
		{
			get { return (string)base["name"]; }
			set { base["name"] = value; }
		}

		/// <summary>
		/// Oracleで使用するSQLリソースを取得または設定します。
		/// </summary>
		[ConfigurationProperty("sqlResourceForOracle")]
		public SqlResourceForOracleElement SqlResourceForOracle
		{
			// This element property has a setter, unlike the element properties elsewhere in these
			// files, so a whole Oracle resource element can be replaced in code.
			get { return (SqlResourceForOracleElement)base["sqlResourceForOracle"]; }
			set { base["sqlResourceForOracle"] = value; }
		}

		/// <summary>
		/// SQL Serverで使用するSQLリソースを取得または設定します。
		/// </summary>
		[ConfigurationProperty("sqlResourceForSqlServer")]
		public SqlResourceForSqlServerElement SqlResourceForSqlServer
		{
			// Set independently of the Oracle element, so a setting may fill in only one of the
			// two products.
			get { return (SqlResourceForSqlServerElement)base["sqlResourceForSqlServer"]; }
			set { base["sqlResourceForSqlServer"] = value; }
		}
	}

	/// <summary>
	/// SQLリソース要素（リソース名とアセンブリ名）の基底クラスです。
	/// </summary>
	public abstract class SqlResourceElement : ConfigurationElement
	{
		/// <summary>
		/// リソースの完全名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("resourceName")]
		public string ResourceName
		{
			// ResourceName and AssemblyName are used as a pair, but this type does not check that
			// either one is present.
			get { return (string)base["resourceName"]; }
			set { base["resourceName"] = value; }
		}

		/// <summary>
		/// リソースが含まれるアセンブリ名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("assemblyName")]
		public string AssemblyName
		{
			get { return (string)base["assemblyName"]; }
			set { base["assemblyName"] = value; }
		}
	}

	/// <summary>
	/// Oracleで使用するSQLリソース要素です。
	/// </summary>
	public class SqlResourceForOracleElement : SqlResourceElement
	{
	}

	/// <summary>
	/// SQL Serverで使用するSQLリソース要素です。
	/// </summary>
	public class SqlResourceForSqlServerElement : SqlResourceElement
	{
	}

	/// <summary>
	/// SQLリソース設定のコレクションです（キーは設定名）。
	/// </summary>
	public class SqlResourceSettingElementCollection : NXConfigurationElementCollection<SqlResourceSettingElement>
	{
		/// <summary>
		/// 要素のキー（設定名）を返します。
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// Setting names are the lookup key, so each name identifies one SQL resource setting.
			return ((SqlResourceSettingElement)element).Name;
		}
	}
}
