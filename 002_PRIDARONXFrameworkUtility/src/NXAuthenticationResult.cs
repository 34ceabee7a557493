namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// 認証結果定数クラス
	/// ID/PWチェック
	/// 認証対象チェック
	/// の順でのエラーチェック とする
	/// </summary>
	public enum NXAuthenticationResult
	{
		/// <summary>
		/// 認証結果正常
		/// 認証が正しく行われた場合の結果
		/// </summary>
		Success,

		/// <summary>
		/// 認証結果 ID不正
		/// システムIDが存在しない場合の結果
		/// </summary>
		InvalidLoginId,

		/// <summary>
		/// 認証結果 認証対象不正
		/// システムIDが対象かをチェックしている
		/// </summary>
		InvalidAuthenticationInfo
	}
}
