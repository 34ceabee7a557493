/*
 * Describes logging configuration as a tree. It has a keyed list of log category sources, each
 * with a category list string. It also has a default-category block that splits into API,
 * exception and framework logs. Every leaf uses the same DefaultLogElement: the five API levels,
 * the three exception severities and the six framework traces. So each leaf carries its own trace
 * event type and server output flag, with identical defaults. A child element that is absent from
 * the file still comes back as an element filled with defaults, so the getters return values, not
 * null.
 */
using System.Configuration;
using System.Diagnostics;

namespace PRIDARO.NX.Framework.WebService.Configuration.FrameworkSection
{
	/// <summary>
	/// ログ設定要素です。
	/// </summary>
	public class LoggingElement : ConfigurationElement
	{
		/// <summary>
		/// ログカテゴリーソースのコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("logCategorySource")]
		public LogCategorySourceElementCollection LogCategorySource
		{
			get { return (LogCategorySourceElementCollection)base["logCategorySource"]; }
		}

		/// <summary>
		/// 既定のログ設定を取得します。
		/// </summary>
		[ConfigurationProperty("defaultLogCategory")]
		public DefaultLogCategoryElement DefaultLogCategory
		{
			get { return (DefaultLogCategoryElement)base["defaultLogCategory"]; }
		}
	}

	/// <summary>
	/// ログカテゴリーソース要素です。
	/// </summary>
	public class LogCategorySourceElement : ConfigurationElement
	{
		/// <summary>
		/// ログカテゴリーソース名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("logCategorySourceName", IsKey = true, IsRequired = true)]
		public string LogCategorySourceName
		{
			// The source name is the key of LogCategorySourceElementCollection and must appear on
			// every entry.
			get { return (string)base["logCategorySourceName"]; }
			set { base["logCategorySourceName"] = value; }
		}

		/// <summary>
		/// ログカテゴリーの一覧（文字列）を取得または設定します。
		/// </summary>
		[ConfigurationProperty("logCategoryList")]
		public string LogCategoryList
		{
			// This type stores the list as one raw string and does not split it into separate
			// categories.
			get { return (string)base["logCategoryList"]; }
			set { base["logCategoryList"] = value; }
		}
	}

	/// <summary>
	/// ログカテゴリーソースのコレクションです（キーはログカテゴリーソース名）。
	/// </summary>
	public class LogCategorySourceElementCollection : NXConfigurationElementCollection<LogCategorySourceElement>
	{
		/// <summary>
		/// 要素のキー（ログカテゴリーソース名）を返します。
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// Entries are identified by source name, so each source name stands for one category
			// list.
			return ((LogCategorySourceElement)element).LogCategorySourceName;
		}
	}

	/// <summary>
	/// 既定のログ設定要素です。
	/// </summary>
	public class DefaultLogCategoryElement : ConfigurationElement
	{
		/// <summary>
		/// APIログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("apiLog")]
		public ApiLogElement ApiLog
		{
			// ApiLog, ExceptionLog and FrameworkLog are separate blocks, and a setting in one does
			// not carry over to the others.
			get { return (ApiLogElement)base["apiLog"]; }
		}

		/// <summary>
		/// 例外ログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("exceptionLog")]
		public ExceptionLogElement ExceptionLog
		{
			get { return (ExceptionLogElement)base["exceptionLog"]; }
		}

		/// <summary>
		/// Frameworkログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("frameworkLog")]
		public FrameworkLogElement FrameworkLog
		{
			get { return (FrameworkLogElement)base["frameworkLog"]; }
		}
	}

	/// <summary>
	/// APIログ設定要素です。
	/// </summary>
	public class ApiLogElement : ConfigurationElement
	{
		/// <summary>
		/// トレースログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("trace")]
		public DefaultLogElement Trace
		{
			// All five API levels share one element type. Each level sets its own traceEventType
			// and isServerValid, and none inherits from another level.
			get { return (DefaultLogElement)base["trace"]; }
		}

		/// <summary>
		/// デバッグログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("debug")]
		public DefaultLogElement Debug
		{
			get { return (DefaultLogElement)base["debug"]; }
		}

		/// <summary>
		/// 情報ログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("info")]
		public DefaultLogElement Info
		{
			get { return (DefaultLogElement)base["info"]; }
		}

		/// <summary>
		/// 警告ログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("warning")]
		public DefaultLogElement Warning
		{
			get { return (DefaultLogElement)base["warning"]; }
		}

		/// <summary>
		/// エラーログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("error")]
		public DefaultLogElement Error
		{
			get { return (DefaultLogElement)base["error"]; }
		}
	}

	/// <summary>
	/// 例外ログ設定要素です。
	/// </summary>
	public class ExceptionLogElement : ConfigurationElement
	{
		/// <summary>
		/// 警告例外ログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("warningException")]
		public DefaultLogElement WarningException
		{
			// Each exception severity is configured on its own with the same pair of attributes.
			get { return (DefaultLogElement)base["warningException"]; }
		}

		/// <summary>
		/// エラー例外ログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("errorException")]
		public DefaultLogElement ErrorException
		{
			get { return (DefaultLogElement)base["errorException"]; }
		}

		/// <summary>
		/// 致命的エラー例外ログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("fatalException")]
		public DefaultLogElement FatalException
		{
			get { return (DefaultLogElement)base["fatalException"]; }
		}
	}

	/// <summary>
	/// Frameworkログ設定要素です。
	/// </summary>
	public class FrameworkLogElement : ConfigurationElement
	{
		/// <summary>
		/// フレームワークトレースログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("frameworkTrace")]
		public DefaultLogElement FrameworkTrace
		{
			// Each of the six framework traces is configured separately, with the same two
			// attributes as the other leaves.
			get { return (DefaultLogElement)base["frameworkTrace"]; }
		}

		/// <summary>
		/// 通信トレースログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("communicationTrace")]
		public DefaultLogElement CommunicationTrace
		{
			get { return (DefaultLogElement)base["communicationTrace"]; }
		}

		/// <summary>
		/// Soap Faultログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("soapFault")]
		public DefaultLogElement SoapFault
		{
			get { return (DefaultLogElement)base["soapFault"]; }
		}

		/// <summary>
		/// SQLトレースログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("sqlTrace")]
		public DefaultLogElement SqlTrace
		{
			get { return (DefaultLogElement)base["sqlTrace"]; }
		}

		/// <summary>
		/// 認証ログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("authenticationTrace")]
		public DefaultLogElement AuthenticationTrace
		{
			get { return (DefaultLogElement)base["authenticationTrace"]; }
		}

		/// <summary>
		/// 画面起動ログの出力設定を取得します。
		/// </summary>
		[ConfigurationProperty("pageEventTrace")]
		public DefaultLogElement PageEventTrace
		{
			get { return (DefaultLogElement)base["pageEventTrace"]; }
		}
	}

	/// <summary>
	/// ログレベルごとの出力設定要素（トレースイベントタイプとサーバー出力可否）です。
	/// </summary>
	public class DefaultLogElement : ConfigurationElement
	{
		/// <summary>
		/// トレースイベントタイプを取得または設定します。
		/// </summary>
		[ConfigurationProperty("traceEventType", DefaultValue = TraceEventType.Information)]
		public TraceEventType TraceEventType
		{
			// When traceEventType is omitted, this returns TraceEventType.Information for every
			// level. So an error entry without the attribute also reports Information. The
			// attribute is written as an enum name, for example traceEventType="Warning".
			get { return (TraceEventType)base["traceEventType"]; }
			set { base["traceEventType"] = value; }
		}

		/// <summary>
		/// サーバーでのログの出力可否を取得または設定します。
		/// </summary>
		[ConfigurationProperty("isServerValid", DefaultValue = true)]
		public bool IsServerValid
		{
			// Defaults to true, so server output stays on unless isServerValid="false" is written.
			get { return (bool)base["isServerValid"]; }
			set { base["isServerValid"] = value; }
		}
	}
}
