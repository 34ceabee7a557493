namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// エラー区分クラス
	/// </summary>
	public static class NXExceptionType
	{
		/// <summary>
		/// Aplicaitonエラー
		/// </summary>
		public const string Application = "1";

		/// <summary>
		/// システムエラー
		/// </summary>
		public const string System = "2";

		/// <summary>
		/// データベースエラー
		/// </summary>
		public const string DataBase = "3";
	}

}
