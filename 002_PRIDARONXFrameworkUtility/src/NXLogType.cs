namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// ログ区分
	/// </summary>
	public enum NXLogType
	{
		/// <summary>
		/// デバッグ情報
		/// </summary>
		Debug = 1,

		 /// <summary>
		 /// 調査用
		 /// </summary>
		Inspection = 2,

		/// <summary>
		/// エラー
		/// </summary>
		Error = 3,

		/// <summary>
		/// デフォルト未指定時用
		/// </summary>
		Default = 4
	}
}
