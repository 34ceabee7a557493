namespace PRIDARO.NX.Framework.WebService.Security
{
	/// <summary>
	/// NX暗号プロバイダのインターフェース
	/// </summary>
	public interface INXCryptoProvider
	{
		/// <summary>
		/// データを暗号化してから文字列化する
		/// </summary>
		/// <param name="data">暗号対象</param>
		/// <returns>暗号化済の文字列</returns>
		string Encrypt(string data);

		/// <summary>
		/// 暗号化済文字列を復号化する
		/// </summary>
		/// <param name="cipherText">暗号化済文字列</param>
		/// <returns>暗号化前のデータ</returns>
		string Decrypt(string cipherText);
	}
}
