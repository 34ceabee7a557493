namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// ファイルローダ 拡張子列挙型
	/// </summary>
	public enum NXFileType
	{
		/// <summary>
		/// CSV
		/// </summary>
		[NXEnumDataName(".csv")]
		CSV = 1,

		/// <summary>
		/// PDF
		/// </summary>
		[NXEnumDataName(".pdf")]
		PDF,

		/// <summary>
		/// ZIP
		/// </summary>
		[NXEnumDataName(".zip")]
		ZIP,

		/// <summary>
		/// SJIS
		/// </summary>
		[NXEnumDataName(".sjis")]
		SJIS,

		/// <summary>
		/// FCP
		/// </summary>
		[NXEnumDataName(".fcp")]
		FCP,

		/// <summary>
		/// FCM
		/// </summary>
		[NXEnumDataName(".fmfcm")]
		FCM,

		/// <summary>
		/// SVF XML
		/// </summary>
		[NXEnumDataName(".xml")]
		SVF
	}
}
