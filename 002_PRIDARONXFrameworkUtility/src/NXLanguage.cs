namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// 言語区分な列挙型
	/// </summary>
	public enum NXLanguage
	{
		/// <summary>
		/// 日本語
		/// </summary>
		[NXEnumDataName("ja-JP")]
		Japanease = 0,
		/// <summary>
		/// 英語
		/// </summary>
		[NXEnumDataName("en-US")]
		English_US,
		/// <summary>
		/// システムで使用する中国語（繁体字）
		/// </summary>
		[NXEnumDataName("zh-Hant")]
		Chinese_Hant,
		/// <summary>
		/// システムでデータなしを示す言語区分列挙型に対するデータ
		/// 常に最終列挙型
		/// </summary>
		[NXEnumDataName("NoData")]
		NoData = 99,
	}
}
