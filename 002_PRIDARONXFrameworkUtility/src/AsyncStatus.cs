namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// 非同期処理状態区分クラス
	/// </summary>
	public static class AsyncStatus
	{
		/// <summary>
		/// 実行中
		/// </summary>
		public const string EXECUTE_VALUE = "0";

		/// <summary>
		/// 実行終了 取得待ち
		/// </summary>
		public const string GET_RESULT_WAIT_VALUE = "1";

		/// <summary>
		/// 実行終了
		/// </summary>
		public const string GET_RESULT_VALUE = "2";

		/// <summary>
		/// 強制終了
		/// </summary>
		public const string FORCED_TERMINATE_VALUE = "3";
	}
}
