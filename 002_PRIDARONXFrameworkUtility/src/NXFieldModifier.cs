namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// フィールドで利用する修飾変数を取得する
	/// </summary>
	public enum NXFieldModifier
	{
		/// <summary>
		/// 単引用符
		/// </summary>
		[NXEnumDataName("'")]
		SingleQuotation = 1,

		/// <summary>
		/// 二重引用符
		/// </summary>
		[NXEnumDataName("\"")]
		DoubleQuotation = 2,

		/// <summary>
		/// None
		/// </summary>
		[NXEnumDataName("")]
		None = 0
	}

}
