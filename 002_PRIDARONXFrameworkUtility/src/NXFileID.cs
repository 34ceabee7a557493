namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// ファイルID定数クラス
	///
	/// ベースファイルパスから
	///
	/// ベースファイルパス＋logicalPath とする
	/// </summary>
	public static class NXFileID
	{
		/// <summary>
		/// 画像
		/// </summary>
		public const string Shy = "1";

		/// <summary>
		/// 受付
		/// </summary>
		public const string Uptake = "2";

		/// <summary>
		/// 帳票
		/// </summary>
		public const string Report = "3";

		/// <summary>
		/// FreeBoard
		/// </summary>
		public const string FB = "4";

		/// <summary>
		/// 一時ファイル
		/// </summary>
		public const string Temp = "5";

		/// <summary>
		/// attached_am
		/// </summary>
		public const string Attached_AM = "6";

		/// <summary>
		/// image_am
		/// </summary>
		public const string Image_AM = "7";

		/// <summary>
		/// メール関連の添付ファイル
		/// </summary>
		public const string Mail_Attached = "8";

		/// <summary>
		///	請求書フォルダ
		/// </summary>
		public const string Invoice = "9";
	}

}
