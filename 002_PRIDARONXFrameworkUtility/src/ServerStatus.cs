namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// サーバのステータス定数クラス
	///
	/// 処理のステータスなどに使う
	/// </summary>
	public enum ServerStatus
	{
		/// <summary>
		/// サービス未準備
		/// </summary>
		NotReady = 0,

		/// <summary>
		/// 初期化中
		/// </summary>
		Initializing = 1,

		/// <summary>
		/// サービス利用可能
		/// </summary>
		Start = 2,

		/// <summary>
		/// エラー
		/// </summary>
		Error = 3
	}

}
