using QualeVex.NX.Framework.Security;

namespace PRIDARO.NX.Framework.WebService.Security
{
	/// <summary>
	/// NX既定の暗号プロバイダ（AES、鍵はこのプロジェクト独自のもの）
	/// </summary>
	public class NXCryptoProvider : INXCryptoProvider
	{
		// 既定の鍵の元になる文字列（SHA-256 で 256 ビット鍵にする）
		private const string KeySource = "NX.Framework.WebService.Security.NXCryptoProvider.Default";

		/// <summary>
		/// データを AES で暗号化し、IV を先頭に付けて Base64 文字列にする
		/// </summary>
		/// <param name="data">暗号対象</param>
		/// <returns>暗号化済の文字列</returns>
		public string Encrypt(string data)
		{
			return NXSecApi.Encrypt(data, KeySource);
		}

		/// <summary>
		/// Encrypt の作った文字列を復号化する
		/// </summary>
		/// <param name="cipherText">暗号化済文字列</param>
		/// <returns>暗号化前のデータ</returns>
		public string Decrypt(string cipherText)
		{
			return NXSecApi.Decrypt(cipherText, KeySource);
		}
	}
}
