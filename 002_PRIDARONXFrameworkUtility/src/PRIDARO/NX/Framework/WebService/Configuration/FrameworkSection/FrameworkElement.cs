/*
 * Models the framework communication settings: a default setting name plus a list of named
 * communication settings. Each setting holds three inspector lists, for dispatch message
 * inspectors, parameter inspectors and error handlers. The communication list is the default
 * collection of its element, so its entries sit directly inside frameworkCommunication and are
 * looked up by Name. Inside each setting the inspector lists are keyed by class name through
 * InspectorElementCollection. The three empty subclasses let each list create its own element type
 * while sharing the className, assemblyName and order attributes.
 */
using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration.FrameworkSection
{
	/// <summary>
	/// フレームワーク設定要素です。
	/// </summary>
	public class FrameworkElement : ConfigurationElement
	{
		/// <summary>
		/// 通信設定を取得します。
		/// </summary>
		[ConfigurationProperty("frameworkCommunication")]
		public FrameworkCommunicationElement FrameworkCommunication
		{
			get { return (FrameworkCommunicationElement)base["frameworkCommunication"]; }
		}
	}

	/// <summary>
	/// 通信設定要素（既定の設定名と通信設定の一覧）です。
	/// </summary>
	public class FrameworkCommunicationElement : ConfigurationElement
	{
		/// <summary>
		/// 既定で使用する通信設定名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("defaultSettings")]
		public string DefaultSettings
		{
			// A free string. It is not checked here against the names in FrameworkCommunications.
			get { return (string)base["defaultSettings"]; }
			set { base["defaultSettings"] = value; }
		}

		/// <summary>
		/// 通信設定のコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("", IsDefaultCollection = true)]
		public CommunicationSettingElementCollection FrameworkCommunications
		{
			// The indexer name must match the name in the attribute above, because that property
			// is what IsDefaultCollection binds to.
			get { return (CommunicationSettingElementCollection)base[""]; }
		}
	}

	/// <summary>
	/// 通信設定要素（名前と各インスペクターの一覧）です。
	/// </summary>
	public class CommunicationSettingElement : ConfigurationElement
	{
		/// <summary>
		/// 通信設定名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("name", IsKey = true, IsRequired = true)]
		public string Name
		{
			get { return (string)base["name"]; }
			set { base["name"] = value; }
		}

		/// <summary>
		/// ディスパッチメッセージインスペクターのコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("dispatchMessageInspectors")]
		public InspectorElementCollection<DispatchMessageInspectorElement> DispatchMessageInspectors
		{
			get { return (InspectorElementCollection<DispatchMessageInspectorElement>)base["dispatchMessageInspectors"]; }
		}

		/// <summary>
		/// パラメーターインスペクターのコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("parameterInspectors")]
		public InspectorElementCollection<ParameterInspectorElement> ParameterInspectors
		{
			get { return (InspectorElementCollection<ParameterInspectorElement>)base["parameterInspectors"]; }
		}

		/// <summary>
		/// エラーハンドラーのコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("errorHandlers")]
		public InspectorElementCollection<ErrorHandlerElement> ErrorHandlers
		{
			get { return (InspectorElementCollection<ErrorHandlerElement>)base["errorHandlers"]; }
		}
	}

	/// <summary>
	/// 通信設定のコレクションです（キーは通信設定名）。
	/// </summary>
	public class CommunicationSettingElementCollection : NXConfigurationElementCollection<CommunicationSettingElement>
	{
		/// <summary>
		/// 要素のキー（通信設定名）を返します。
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// Communication settings are looked up by Name, the required key attribute.
			return ((CommunicationSettingElement)element).Name;
		}
	}

	/// <summary>
	/// ディスパッチメッセージインスペクター要素です。
	/// </summary>
	public class DispatchMessageInspectorElement : InspectorElement
	{
	}

	/// <summary>
	/// パラメーターインスペクター要素です。
	/// </summary>
	public class ParameterInspectorElement : InspectorElement
	{
	}

	/// <summary>
	/// エラーハンドラー要素です。
	/// </summary>
	public class ErrorHandlerElement : InspectorElement
	{
	}
}
