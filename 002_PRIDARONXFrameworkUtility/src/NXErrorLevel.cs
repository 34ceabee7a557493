namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// エラーレベルのenum
	/// </summary>
	public enum NXErrorLevel
	{
		/// <summary>
		/// 致命的エラー
		/// </summary>
		Fatal,

		/// <summary>
		/// エラー
		/// </summary>
		Error,

		/// <summary>
		/// 警告
		/// </summary>
		Warning,

		/// <summary>
		/// 障害
		/// </summary>
		Fault
	}

}
