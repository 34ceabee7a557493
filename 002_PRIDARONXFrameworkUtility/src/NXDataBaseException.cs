using System;
using System.Runtime.Serialization;
using System.Text;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// データベース系例外機能の定義クラスです
	/// </summary>
	[Serializable]
	[NXErrorLevel(NXErrorLevel.Fatal)]
	public class NXDataBaseException : NXFrameworkException
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		public const string ERROR_CODE = "00820001";

		/// <summary>
		/// 出力SQL
		/// </summary>
		internal StringBuilder ErrorSql { get; set; }

		/// <summary>
		/// SQLエラーファイル名を設定します。
		/// </summary>
		public string ErrorFileName
		{
			get
			{
				// The name is created on first read and then kept, so every later read returns the
				// same value, e.g. "Error_DBInfo_" plus 32 hex digits plus ".log".
				if (string.IsNullOrEmpty(this.errFileName))
				{
					// エラーファイル名を生成
					this.errFileName = string.Format("Error_DBInfo_{0}.log", Guid.NewGuid().ToString("N"));
				}

				return this.errFileName;
			}
			private set
			{
				// Only deserialization sets this; an empty restored value makes the getter create
				// a new name on the next read.
				this.errFileName = value;
			}
		}

		/// <summary>
		/// SQLエラーファイル名バッファ
		/// </summary>
		private string errFileName = string.Empty;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public NXDataBaseException() : base(NXFrameworkException.CreateMessage(ERROR_CODE))
		{
			// エラーコードの設定
			this.ErrorCode = ERROR_CODE;
			// エラー メッセージの設定
			this.ErrorMessage = this.Message;
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="cause">原因となった例外</param>
		/// <param name="statusCode">ステータスコード</param>
		/// <param name="bindParams">メッセージのバインドパラメータ</param>
		public NXDataBaseException(Exception cause, string statusCode, params string[] bindParams) : base(NXFrameworkException.CreateMessage(statusCode, bindParams), cause)
		{
			// エラーコードの設定
			this.ErrorCode = statusCode;
			// エラー メッセージの設定
			this.ErrorMessage = this.Message;
		}

		/// <summary>
		/// SQLログ付きコンストラクタ
		/// </summary>
		/// <param name="cause">原因となった例外</param>
		/// <param name="errSql">SQL</param>
		/// <param name="statusCode">ステータスコード</param>
		/// <param name="bindParams">メッセージのバインドパラメータ</param>
		public NXDataBaseException(Exception cause, StringBuilder errSql, string statusCode, params string[] bindParams) : base(NXFrameworkException.CreateMessage(statusCode, bindParams), cause)
		{
			// エラーコードの設定
			this.ErrorCode = statusCode;
			// エラー メッセージの設定
			this.ErrorMessage = this.Message;
			// SQLログの設定
			this.ErrorSql = errSql;
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="statusCode">ステータスコード</param>
		/// <param name="bindParams">メッセージのバインドパラメータ</param>
		public NXDataBaseException(string statusCode, params string[] bindParams) : base(NXFrameworkException.CreateMessage(statusCode, bindParams))
		{
			// エラーコードの設定
			this.ErrorCode = statusCode;
			// エラー メッセージの設定
			this.ErrorMessage = this.Message;
		}

		/// <summary>
		/// 逆シリアライズ用コンストラクタです
		/// </summary>
		/// <param name="info"><see cref="T:System.Runtime.Serialization.SerializationInfo"/>：
		/// オブジェクトのシリアル化に必要とされる情報を保持します。</param>
		/// <param name="context"><see cref="T:System.Runtime.Serialization.StreamingContext"/>：
		/// 転送元または転送先に関するコンテキスト情報を保持します。</param>
		protected NXDataBaseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Both entries are read inside one try. If ErrorSql is absent, the failure is
			// swallowed and the file name is not restored either, so the getter later generates a
			// fresh one.
			try
			{
				// SQLログの復元
				this.ErrorSql = (StringBuilder)info.GetValue("ErrorSql", typeof(StringBuilder));
				// SQLエラーファイル名の復元
				this.ErrorFileName = info.GetString("ErrorFileName");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// シリアライズ用メソッドです
		/// </summary>
		/// <param name="info"><see cref="T:System.Runtime.Serialization.SerializationInfo"/>　シリアル化対象の情報</param>
		/// <param name="context"><see cref="T:System.Runtime.Serialization.StreamingContext"/> 転送先に関するコンテキスト情報を保持します</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Reading ErrorFileName here creates the name if needed, so the stored value is never
			// empty. Failures while adding are swallowed so that the base class data is still
			// written after this block.
			try
			{
				// SQLログの保存
				info.AddValue("ErrorSql", this.ErrorSql);
				// SQLエラーファイル名の保存
				info.AddValue("ErrorFileName", this.ErrorFileName);
			}
			catch (Exception)
			{
			}
			// ベースクラスの処理
			base.GetObjectData(info, context);
		}
	}
}
