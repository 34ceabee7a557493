using System.Runtime.Serialization;

namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// テナント認証用クラス
	/// </summary>
	[DataContract]
	public class NXAuthenticationKey
	{
		/// <summary>
		/// ヘッダー名
		/// </summary>
		private const string HEADER_NAME = "NXFramework";

		/// <summary>
		/// 名前空間
		/// </summary>
		private const string NAMESPACE = "PRIDARO.NX.Framework.Utility";

		/// <summary>
		/// データヘッダー名を取得する
		/// </summary>
		[DataMember]
		public string HeaderName
		{
			get
			{
				return HEADER_NAME;
			}
			// The empty setter lets DataContractSerializer treat this as a writable data member;
			// any incoming value is dropped, so the getter always returns the constant.
			private set { }
		}

		/// <summary>
		/// データヘッダー名を取得する
		/// </summary>
		[DataMember]
		public string HeaderNameSpace
		{
			get
			{
				return NAMESPACE;
			}
			private set { }
		}

		/// <summary>
		/// 認証用キー
		/// </summary>
		[DataMember]
		public string Key
		{
			get { return this.key; }
			set { this.key = value; }
		}

		/// <summary>
		/// プログラムID
		/// </summary>
		[DataMember]
		public string programID
		{
			get { return this.programId; }
			set { this.programId = value; }
		}

		/// <summary>
		/// Key and program ID start as empty strings, not null.
		/// </summary>
		private string key = "";
		private string programId = "";
	}

}
