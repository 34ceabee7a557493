namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// 非同期処理の状態区分定数クラス
	/// </summary>
	public enum NXAsyncStatus
	{
		/// <summary>
		/// 実行中
		/// </summary>
		Execute = 1,
		/// <summary>
		/// 実行終了
		/// </summary>
		Complete,
		/// <summary>
		/// 警告あり
		/// </summary>
		warning,
		/// <summary>
		/// 処理失敗
		/// </summary>
		Failed
	}
}
