namespace PRIDARO.NX.Framework.WebService.Common
{
	/// <summary>
	/// メール送信結果
	/// </summary>
	public enum SendMailResult
	{
		/// <summary>
		/// 送信成功
		/// </summary>
		Success = 0,

		/// <summary>
		/// 送信失敗
		/// </summary>
		Failure = 1
	}
}
