namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// 非同期フラグ
	/// </summary>
	public static class AsyncFlg
	{
		/// <summary>
		/// 同期処理
		/// </summary>
		public const string SYNC_VALUE = "0";

		/// <summary>
		/// 非同期処理
		/// </summary>
		public const string ASYNC_VALUE = "1";
	}
}
