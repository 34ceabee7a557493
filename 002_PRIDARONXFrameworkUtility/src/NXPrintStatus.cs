namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// 出力時のヘルパークラス
	/// </summary>
	public enum NXPrintStatus
	{
		/// <summary>
		/// CSV出力
		/// </summary>
		CSV = 1,

		/// <summary>
		/// PDF出力
		/// </summary>
		PDF,

		/// <summary>
		/// プリンタ出力
		/// </summary>
		Printer,

		/// <summary>
		/// 帳票VOLUME
		/// </summary>
		VOLUME
	}
}
