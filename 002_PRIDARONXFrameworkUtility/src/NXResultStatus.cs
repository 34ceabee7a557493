namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// NXResult用処理結果ステータス情報
	/// </summary>
	public enum NXResultStatus
	{
		/// <summary>
		/// 処理成功
		/// </summary>
		SUCCESS = 0,

		/// <summary>
		/// 一部処理失敗あり
		/// </summary>
		WARNING = 1,

		/// <summary>
		/// 処理失敗
		/// </summary>
		ERROR = 2
	}
}
