namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// 言語コード定数クラス
	/// </summary>
	public static class NXLanguageCode
	{
		/// <summary>
		/// 日本語
		/// </summary>
		public const string Japanease = "JA";

		/// <summary>
		/// 英語
		/// </summary>
		public const string English = "EN";

		/// <summary>
		/// 中国語　簡体字
		/// </summary>
		public const string China_Hans = "ZH";

		/// <summary>
		/// 中国語　繁体字
		/// </summary>
		public const string China_Hant = "ZF";

		/// <summary>
		/// タイ
		/// </summary>
		public const string Thai = "TH";
	}
}
