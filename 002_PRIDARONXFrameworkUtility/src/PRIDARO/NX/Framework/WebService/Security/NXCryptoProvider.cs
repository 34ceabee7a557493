using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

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
			using (Aes aes = CreateAes())
			{
				aes.GenerateIV();
				byte[] plain = Encoding.UTF8.GetBytes(data);
				using (MemoryStream ms = new MemoryStream())
				{
					ms.Write(aes.IV, 0, aes.IV.Length);
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						cs.Write(plain, 0, plain.Length);
					}
					return Convert.ToBase64String(ms.ToArray());
				}
			}
		}

		/// <summary>
		/// Encrypt の作った文字列を復号化する
		/// </summary>
		/// <param name="cipherText">暗号化済文字列</param>
		/// <returns>暗号化前のデータ</returns>
		public string Decrypt(string cipherText)
		{
			byte[] cipher = Convert.FromBase64String(cipherText);
			using (Aes aes = CreateAes())
			{
				byte[] iv = new byte[aes.BlockSize / 8];
				if (cipher.Length < iv.Length)
				{
					throw new CryptographicException("cipher text is too short");
				}
				Array.Copy(cipher, iv, iv.Length);
				aes.IV = iv;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plain = decryptor.TransformFinalBlock(cipher, iv.Length, cipher.Length - iv.Length);
					return Encoding.UTF8.GetString(plain);
				}
			}
		}

		/// <summary>
		/// 既定の鍵を持つ AES を用意する
		/// </summary>
		private static Aes CreateAes()
		{
			Aes aes = new AesManaged();
			using (SHA256 sha = SHA256.Create())
			{
				aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(KeySource));
			}
			return aes;
		}
	}
}
