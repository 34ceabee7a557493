namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// OAuthメール送信ステータス
	/// </summary>
	public static class OAuthSendStatus
	{
		/// <summary>
		/// OAuth認証なしでの送信
		/// </summary>
		public const int NotOAuth = 0;

		/// <summary>
		/// OAuth認証での送信
		/// </summary>
		public const int OAuth = 1;

	}

}
