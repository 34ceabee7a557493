namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// ポーリング区分クラス
	/// </summary>
	public static class PollingKbn
	{
		/// <summary>
		/// 初回実行時
		/// </summary>
		public const string INIT_VALUE = "0";

		/// <summary>
		/// ポーリング時
		/// </summary>
		public const string POLLING_VALUE = "1";

		/// <summary>
		/// 結果取得時
		/// </summary>
		public const string GET_RESULT_VALUE = "2";

		/// <summary>
		/// 処理中情報チェック ※非同期処理予約テーブルで使用
		/// </summary>
		public const string EXIST_DATA_VALUE = "3";
	}

}
