/*
 * Groups common server settings: a class/assembly pair for an extended configuration provider, and
 * provider lists for print engines and for route search engines. Both list elements share one
 * layout, a defaultSettings attribute plus provider entries written directly inside the element.
 * The entries can sit there because each collection is registered as the default collection. Each
 * entry is a NamedClassAssemblyElement looked up by its name.
 */
using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration.FrameworkSection
{
	/// <summary>
	/// 共通設定要素です。
	/// </summary>
	public class CommonElement : ConfigurationElement
	{
		/// <summary>
		/// 拡張設定情報プロバイダのクラスを取得します。
		/// </summary>
		[ConfigurationProperty("extendedConfigurationProviderClass")]
		public ClassAssemblyElement ExtendedConfigurationProviderClass
		{
			// A single pair, not a list, so only one extended configuration provider class can be
			// named.
			get { return (ClassAssemblyElement)base["extendedConfigurationProviderClass"]; }
		}

		/// <summary>
		/// プリントエンジンの設定を取得します。
		/// </summary>
		[ConfigurationProperty("printEngineProviders")]
		public PrintEngineProvidersElement PrintEngineProviders
		{
			get { return (PrintEngineProvidersElement)base["printEngineProviders"]; }
		}

		/// <summary>
		/// ルート検索エンジンの設定を取得します。
		/// </summary>
		[ConfigurationProperty("routeSearchEngineProviders")]
		public RouteSearchEngineProvidersElement RouteSearchEngineProviders
		{
			get { return (RouteSearchEngineProvidersElement)base["routeSearchEngineProviders"]; }
		}
	}

	/// <summary>
	/// プリントエンジンプロバイダの設定要素（既定の名前とプロバイダ一覧）です。
	/// </summary>
	public class PrintEngineProvidersElement : ConfigurationElement
	{
		/// <summary>
		/// 既定で使用するプリントエンジンプロバイダ名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("defaultSettings")]
		public string DefaultSettings
		{
			// DefaultSettings is a free string. This type does not check that it matches the name
			// of a listed provider.
			get { return (string)base["defaultSettings"]; }
			set { base["defaultSettings"] = value; }
		}

		/// <summary>
		/// プリントエンジンプロバイダのコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("", IsDefaultCollection = true)]
		public NamedClassAssemblyElementCollection<PrintEngineProviderElement> PrintEngineProviders
		{
			// The indexer name must be the same as the name in the attribute above, or the getter
			// finds no property.
			get { return (NamedClassAssemblyElementCollection<PrintEngineProviderElement>)base[""]; }
		}
	}

	/// <summary>
	/// プリントエンジンプロバイダ要素です。
	/// </summary>
	public class PrintEngineProviderElement : NamedClassAssemblyElement
	{
	}

	/// <summary>
	/// ルート検索エンジンプロバイダの設定要素（既定の名前とプロバイダ一覧）です。
	/// </summary>
	public class RouteSearchEngineProvidersElement : ConfigurationElement
	{
		/// <summary>
		/// 既定で使用するルート検索エンジンプロバイダ名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("defaultSettings")]
		public string DefaultSettings
		{
			// Same layout as the print engine block. Again, nothing here ties this name to an
			// entry in the list.
			get { return (string)base["defaultSettings"]; }
			set { base["defaultSettings"] = value; }
		}

		/// <summary>
		/// ルート検索エンジンプロバイダのコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("", IsDefaultCollection = true)]
		public NamedClassAssemblyElementCollection<RouteSearchEngineProviderElement> RouteSearchEngineProviders
		{
			get { return (NamedClassAssemblyElementCollection<RouteSearchEngineProviderElement>)base[""]; }
		}
	}

	/// <summary>
	/// ルート検索エンジンプロバイダ要素です。
	/// </summary>
	public class RouteSearchEngineProviderElement : NamedClassAssemblyElement
	{
	}
}
