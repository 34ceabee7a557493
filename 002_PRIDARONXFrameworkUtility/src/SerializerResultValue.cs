namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// シリアライズ結果値クラス
	/// </summary>
	public static class SerializerResultValue
	{
		/// <summary>
		/// 完了
		/// </summary>
		public const string Complete = "0";

		/// <summary>
		/// パスが不正
		/// </summary>
		public const string NotPath = "1";

		/// <summary>
		/// オブジェクトが不正
		/// </summary>
		public const string NotObject = "2";

		/// <summary>
		/// シリアライズに失敗
		/// </summary>
		public const string SerializerBust = "3";
	}
}
