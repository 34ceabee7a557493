namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// システムIDコンスタント定数
	/// </summary>
	public static class SystemIDConst
	{
		/// <summary>
		/// NX
		/// </summary>
		public const string NX = "01";

		/// <summary>
		/// FA
		/// </summary>
		public const string FA = "02";

		/// <summary>
		/// PN
		/// </summary>
		public const string PN = "03";

		/// <summary>
		/// HR
		/// </summary>
		public const string HR = "10";

		/// <summary>
		/// PR
		/// </summary>
		public const string PR = "11";

		/// <summary>
		/// システムIDから、プロダクトに変換
		/// </summary>
		/// <param name="systemID">システムID</param>
		/// <returns>プロダクト名</returns>
		public static string ConvertProduct(string systemID)
		{
			// Null, empty and unknown IDs all give an empty string. Matching is exact, so "1"
			// instead of "01" is unknown; "10" gives "HR".
			if (string.IsNullOrEmpty(systemID))
			{
				return string.Empty;
			}
			switch (systemID)
			{
				case NX:
					return "NX";
				case FA:
					return "FA";
				case PN:
					return "PN";
				case HR:
					return "HR";
				case PR:
					return "PR";
				default:
					return string.Empty;
			}
		}
	}
}
