namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// ユーザー区分
	/// </summary>
	public static class NXUsrSbt
	{
		/// <summary> 
		/// セッション情報持ち対話ユーザ用コマンド使用可能
		/// </summary>
		public const string TaiwaUsr = "0";

		/// <summary>
		/// 照会コマンドのみ可能
		/// </summary>
		public const string OnlyInqTaiwaUsr = "1";

		/// <summary>
		/// バッチユーザ
		/// </summary>
		public const string BatchUsr = "2";

		/// <summary>
		/// アーカイブ照会用　ユーザ区分
		/// </summary>
		public const string ArcInqUsr = "3";

		/// <summary>
		/// システム管理ユーザ区分
		/// </summary>
		public const string SysKnrUsr = "4";
	}

}
