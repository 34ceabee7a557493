/*
 * Shared static helpers cover localized message lookup from this assembly's embedded resources,
 * caller class and method names taken from the stack, checked reflection-based instance creation,
 * and BinaryFormatter round-tripping to byte arrays. Message lookup first resolves a language code
 * to a culture through GetCultureInfo and then reads the resource. Failures in the creation and
 * serialization helpers surface as NXSystemException carrying a message code and bind parameters.
 * The private constructor leaves only static use.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// NX共通ユーティリティクラス
	/// </summary>
	public class NXUtility
	{
		#region コンストラクタ

		/// <summary>
		/// デフォルトコンストラクタ
		/// インスタンスの生成はできない
		/// </summary>
		private NXUtility()
		{
		}
		#endregion

		#region メッセージ系メソッド

		/// <summary>
		/// メッセージコードからメッセージを取得する
		/// </summary>
		/// <param name="messageCode">メッセージコード</param>
		/// <param name="languageCode">言語コード</param>
		/// <returns>メッセージ</returns>
		public static string GetMessage(string messageCode, string languageCode)
		{
			string message;

			// An empty code returns a fixed English text rather than throwing, so the caller still
			// gets a printable string.
			if (string.IsNullOrEmpty(messageCode))
			{
				return "Input Message Code is Null or Empty.";
			}
			else
			{
				// 言語情報を取得する
				CultureInfo cultureInfo = GetCultureInfo(languageCode);

				// A new ResourceManager is built on each call over the Properties.Resource set in
				// this assembly, and GetString falls back through parent cultures to the neutral
				// resources.
				ResourceManager resMgr = new ResourceManager("PRIDARO.NX.Framework.Utility.Properties.Resource", typeof(NXUtility).Assembly);
				message = resMgr.GetString(messageCode, cultureInfo);
				// A code missing from every culture in the fallback chain gives a fixed English
				// notice instead of null.
				if (string.IsNullOrEmpty(message))
				{
					return "The message that you specified is not defined.";
				}

				return message;
			}
		}

		/// <summary>
		/// メッセージコードからメッセージを取得する
		/// </summary>
		/// <param name="messageCode">メッセージコード</param>
		/// <param name="languageCode">言語コード</param>
		/// <param name="bindParameter">メッセージのバインドパラメータ</param>
		/// <returns>メッセージ</returns>
		public static string GetMessage(string messageCode, string languageCode, params string[] bindParameter)
		{
			string message;

			if (string.IsNullOrEmpty(messageCode))
			{
				return "Input Message Code is Null or Empty.";
			}
			else
			{
				// 言語情報を取得する
				CultureInfo cultureInfo = GetCultureInfo(languageCode);

				ResourceManager resMgr = new ResourceManager("PRIDARO.NX.Framework.Utility.Properties.Resource", typeof(NXUtility).Assembly);
				message = resMgr.GetString(messageCode, cultureInfo);
				if (string.IsNullOrEmpty(message))
				{
					return "The message that you specified is not defined.";
				}

				// Without bind values the text is returned as stored, so braces in it are not
				// treated as format items.
				if (bindParameter == null || bindParameter.Length == 0)
				{
					return message;
				}
				else
				{
					// Placeholders such as {0} and {1} take the bind values in order and are
					// formatted with the message culture. A placeholder index beyond the supplied
					// values makes string.Format throw.
					return string.Format(cultureInfo, message, bindParameter);
				}
			}
		}

		/// <summary>
		/// 言語情報を取得します
		/// </summary>
		/// <param name="languageCode"></param>
		/// <returns></returns>
		private static CultureInfo GetCultureInfo(string languageCode)
		{
			// An empty code means the current culture. "JA" maps to ja-JP, and every other code,
			// including the Chinese and Thai codes, falls back to en-US, with the culture names
			// read from the NXLanguage attributes.
			if (string.IsNullOrEmpty(languageCode))
			{
				return CultureInfo.CurrentCulture;
			}
			else
			{
				// 日本語の場合
				if (languageCode.Equals(NXLanguageCode.Japanease))
				{
					return new CultureInfo(NXLanguage.Japanease.GetNameString());
				}

				// 既定は英語
				return new CultureInfo(NXLanguage.English_US.GetNameString());
			}
		}
		#endregion

		#region スタック関連のメソッド群

		/// <summary>
		/// クラス名を取得する
		/// </summary>
		public static String ClassName
		{
			get
			{
				StackTrace trace = new StackTrace(true);
				string methodName = "";

				int i = 0;
				// The loop stops once it has read the frame named get_ClassName, with i one past
				// it, so frame i is the caller. Frame 0 is this getter, so the loop ends with i at
				// 1 and the caller's declaring type is returned.
				while (trace.GetFrame(i) != null && !methodName.Equals("get_ClassName"))
				{
					methodName = trace.GetFrame(i).GetMethod().Name;
					i++;
				}

				return trace.GetFrame(i).GetMethod().ReflectedType.FullName;
			}
		}

		/// <summary>
		/// メソッド名を取得する
		/// </summary>
		public static String MethodName
		{
			get
			{
				StackTrace trace = new StackTrace(true);
				string methodName = "";

				int i = 0;
				// This is the same walk as ClassName, but it stops one frame past get_MethodName
				// and returns the caller's bare method name without parameters.
				while (trace.GetFrame(i) != null && !methodName.Equals("get_MethodName"))
				{
					methodName = trace.GetFrame(i).GetMethod().Name;
					i++;
				}

				return trace.GetFrame(i).GetMethod().Name;
			}
		}

		/// <summary>
		/// 指定したメソッド情報が属するクラス名を取得する
		/// </summary>
		/// <param name="method">メソッド情報</param>
		/// <returns>クラス名</returns>
		public static String GetClassName(MethodBase method)
		{
			String ret = null;
			if (method == null)
			{
				ret = string.Empty;
			}
			else
			{
				ret = method.ReflectedType.FullName;
			}

			return ret;
		}

		/// <summary>
		/// 指定したメソッド情報からメソッド名を取得する
		/// </summary>
		/// <param name="method">メソッド情報</param>
		/// <returns>メソッド名</returns>
		public static String GetMethodName(MethodBase method)
		{
			String ret = null;
			if (method == null)
			{
				ret = string.Empty;
			}
			else
			{
				StringBuilder strBld = new StringBuilder();
				strBld.Append(method.Name);

				strBld.Append("(");
				ParameterInfo[] paramInfos = method.GetParameters();
				// Parameters are joined with ", " using each ParameterInfo.ToString(), which gives
				// the type and the name; a method with no parameters yields Name().
				for (int i = 0; i < paramInfos.Length; i++)
				{
					if (i == 0)
					{
						strBld.Append(paramInfos[i].ToString());
					}
					else
					{
						strBld.Append(", ");
						strBld.Append(paramInfos[i].ToString());
					}
				}
				strBld.Append(")");

				ret = strBld.ToString();
			}

			return ret;
		}
		#endregion


		#region インスタンス生成時にチェックを行うメソッド

		/// <summary>
		/// NX仕様　特定の型として扱えるかチェックを行う
		/// </summary>
		/// <typeparam name="ReqType">要求型</typeparam>
		/// <param name="assemblyName">アセンブリ名称</param>
		/// <param name="className">クラス名称</param>
		/// <param name="name">引数名</param>
		internal static void CheckType<ReqType>(string assemblyName, string className, string name)
		{
			Assembly asm = null;
			// The checks run in a fixed order, each with its own message code: assembly load, type
			// lookup, assignability to ReqType, then a public parameterless constructor. After
			// that, CreateInstance is called as a trial so that a throwing constructor is reported
			// too, but the instance it creates is not kept.
			try
			{
				// アセンブリ名からアセンブリ情報を取得する
				asm = Assembly.Load(assemblyName);
			}
			catch (Exception e)
			{
				// アセンブリロードに失敗した
				throw new NXSystemException(e, "00820026", assemblyName);
			}

			// クラス名から型情報を取得する
			Type instType = asm.GetType(className, false);
			if (instType == null)
			{
				throw new NXSystemException("00820027", className);
			}

			// 型情報のチェック
			if (!typeof(ReqType).IsAssignableFrom(instType))
			{
				// Interface and class requirements get different message codes, and both bind the
				// class name and the required type's full name.
				string id = null;
				string[] parameters = { className, typeof(ReqType).FullName };
				// 型情報からインタフェースかクラスかを判別し、メッセージを生成する
				if (typeof(ReqType).IsInterface)
				{
					id = "00820028";
				}
				else
				{
					id = "00820029";
				}

				throw new NXSystemException(id, parameters);
			}

			// 引数なしのコンストラクタがあることをチェックを行う
			if (instType.GetConstructor(Type.EmptyTypes) == null)
			{
				throw new NXSystemException("00820030", instType.FullName);
			}

			// インスタンスを生成する
			CreateInstance<ReqType>(assemblyName, className, name);
		}

		/// <summary>
		/// NX仕様　インスタンスの生成を行う
		/// </summary>
		/// <typeparam name="ReqType">要求型</typeparam>
		/// <param name="assemblyName">アセンブリ名</param>
		/// <param name="className">クラス名</param>
		/// <param name="name">引数名</param>
		/// <returns>インスタンス</returns>
		internal static ReqType CreateInstance<ReqType>(string assemblyName, string className, string name)
		{
			ReqType inst = default(ReqType);
			try
			{
				// Assembly.CreateInstance returns null when the type is not found, and that is
				// turned into a message-coded error. A failed cast or a constructor exception is
				// wrapped with the same code.
				inst = (ReqType)Assembly.Load(assemblyName).CreateInstance(className, false);
				if (inst == null)
				{
					throw new NXSystemException("00820031", className);
				}
			}
			catch (NXSystemException)
			{
				// The error is rethrown unchanged so the null-result error above is not wrapped a
				// second time.
				throw;
			}
			catch (Exception e)
			{
				// 特に想定してない
				throw new NXSystemException(e, "00820031", className);
			}

			return inst;
		}
		#endregion

		#region シリアライズ・デシリアライズ処理
		/// <summary>
		/// シリアライズ可能なオブジェクトか確認する
		/// </summary>
		/// <param name="target">検査対象のオブジェクト</param>
		/// <returns>シリアライズ結果</returns>
		public static bool IsSerializable(object target)
		{
			// The check looks for ISerializable first, then scans the type's attributes for
			// SerializableAttribute.
			if (target is ISerializable)
			{
				return true;
			}
			else
			{
				object[] att = target.GetType().GetCustomAttributes(true);
				foreach (object tmpAtt in att)
				{
					if (tmpAtt is SerializableAttribute)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		/// <param name="target">シリアライズ対象</param>
		/// <returns>シリアライズ完了データ</returns>
		public static byte[] Serialize(object target)
		{
			byte[] result = null;
			try
			{
				// バイナリフォーマッタを利用し、オブジェクトをシリアライズしバイトの配列に格納する
				using (Stream ms = new MemoryStream())
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Serialize(ms, target);
					// The stream is rewound and its full length is copied into an array sized from
					// that length.
					result = new byte[ms.Length];
					ms.Seek(0, SeekOrigin.Begin);
					ms.Read(result, 0, (int)ms.Length);
				}
			}
			catch (Exception e)
			{
				// シリアライズ中のエラー
				throw new NXSystemException(e, "00820021");
			}

			return result;
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		/// <param name="target">デシリアライズ対象</param>
		/// <returns>バイナリ配列データ</returns>
		public static object Deserialize(byte[] target)
		{
			object result = null;
			try
			{
				using (Stream ms = new MemoryStream())
				{
					// バイト配列を格納オブジェクトにデシリアライズを行う
					ms.Write(target, 0, target.Length);
					BinaryFormatter bformatter = new BinaryFormatter();
					// The stream must be rewound after writing, or Deserialize would start at the
					// end and find no data.
					ms.Seek(0, SeekOrigin.Begin);
					result = bformatter.Deserialize(ms);
				}
			}
			catch (Exception e)
			{
				// デシリアライズ中のエラー
				throw new NXSystemException(e, "00820025");
			}

			return result;
		}
		#endregion
	}
}
