namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// XML言語ID定数クラス
	/// </summary>
	public static class NXPrintIDLanguage
	{
		/// <summary>
		/// 日本語
		/// </summary>
		public const string Japanease = "0";

		/// <summary>
		/// 英語
		/// </summary>
		public const string English = "1";

		/// <summary>
		/// 繁体字
		/// </summary>
		public const string China_Hant = "2";

		/// <summary>
		/// 簡体字
		/// </summary>
		public const string China_Hans = "3";

		/// <summary>
		/// タイ語
		/// </summary>
		public const string Thai = "4";
	}
}
