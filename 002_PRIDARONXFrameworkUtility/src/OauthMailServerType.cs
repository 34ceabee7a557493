namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// メールサーバー種別クラス
	/// </summary>
	public static class OauthMailServerType
	{
		/// <summary>
		/// ExchangeOnline
		/// </summary>
		public const int ExchangeOnline = 0;

		/// <summary>
		/// GMail
		/// </summary>
		public const int GMail = 1;

	}
}
