/*
 * Encrypts and decrypts strings with AES, deriving a separate key for each use from a fixed source
 * string. This keeps DB-script text and requirement-definition file text under different keys.
 * Encrypt and Decrypt are the shared core. Encrypt writes a fresh random IV followed by the
 * ciphertext and Base64-encodes the whole, and Decrypt reads that same layout back. CreateAes
 * builds the 256-bit key by hashing the source string with SHA-256.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QualeVex.NX.Framework.Security
{
	/// <summary>
	/// NXセキュリティAPI（パターンごとに鍵を持つ AES 暗号）
	/// </summary>
	public class NXSecApi
	{
		// DBスクリプト用の鍵の元になる文字列（SHA-256 で 256 ビット鍵にする）
		private const string DBScriptKeySource = "NX.Framework.Security.NXSecApi.DBScript";
		// 要求定義書暗号化ファイル用の鍵の元になる文字列
		private const string RMEncFileKeySource = "NX.Framework.Security.NXSecApi.RMEncFile";

		/// <summary>
		/// DBスクリプトを暗号化する
		/// </summary>
		/// <param name="data">暗号対象</param>
		/// <returns>暗号化済の文字列（Base64）</returns>
		public string DBScriptEncrypt(string data)
		{
			return Encrypt(data, DBScriptKeySource);
		}

		/// <summary>
		/// DBスクリプトの暗号化済文字列を復号化する
		/// </summary>
		/// <param name="cipherText">暗号化済文字列</param>
		/// <returns>暗号化前のデータ</returns>
		public string DBScriptDecrypt(string cipherText)
		{
			// Only text produced by DBScriptEncrypt decrypts here. The RMEncFile pair uses a
			// different key, and mixing the pairs usually ends in a CryptographicException.
			return Decrypt(cipherText, DBScriptKeySource);
		}

		/// <summary>
		/// 要求定義書暗号化ファイルの内容を暗号化する
		/// </summary>
		/// <param name="data">暗号対象</param>
		/// <returns>暗号化済の文字列（Base64）</returns>
		public string RMEncFileEncrypt(string data)
		{
			return Encrypt(data, RMEncFileKeySource);
		}

		/// <summary>
		/// 要求定義書暗号化ファイルの暗号化済文字列を復号化する
		/// </summary>
		/// <param name="cipherText">暗号化済文字列</param>
		/// <returns>暗号化前のデータ</returns>
		public string RMEncFileDecrypt(string cipherText)
		{
			return Decrypt(cipherText, RMEncFileKeySource);
		}

		/// <summary>
		/// 埋め込まれたログイン情報の復号化。
		/// コードに隠されたログイン情報は隠したままにするため、ここには復号処理を置かず、
		/// 渡された文字列をそのまま返す（呼び出し側の UserPasswordDecrypt("") は空文字列を受け取る）。
		/// </summary>
		/// <param name="cipherText">暗号化済文字列</param>
		/// <returns>渡された文字列そのもの</returns>
		public string UserPasswordDecrypt(string cipherText)
		{
			return cipherText;
		}

		/// <summary>
		/// AES で暗号化し、IV を先頭に付けて Base64 文字列にする
		/// </summary>
		internal static string Encrypt(string data, string keySource)
		{
			using (Aes aes = CreateAes(keySource))
			{
				// A new IV is generated on every call, so encrypting the same text twice gives
				// different output.
				aes.GenerateIV();
				byte[] plain = Encoding.UTF8.GetBytes(data);
				using (MemoryStream ms = new MemoryStream())
				{
					// The IV is written first and unencrypted so Decrypt can read it back. For
					// example, a 3-byte input leaves 16 IV bytes plus one 16-byte padded block, 32
					// bytes in all, which Base64 turns into 44 characters.
					ms.Write(aes.IV, 0, aes.IV.Length);
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						cs.Write(plain, 0, plain.Length);
					}
					// ToArray comes after the CryptoStream is disposed, because disposing it
					// writes the final padded block. Reading the stream earlier would drop that
					// block.
					return Convert.ToBase64String(ms.ToArray());
				}
			}
		}

		/// <summary>
		/// Encrypt の作った文字列を復号化する
		/// </summary>
		internal static string Decrypt(string cipherText, string keySource)
		{
			// Invalid Base64 throws FormatException here. Input shorter than the IV fails in
			// Array.Copy. A wrong key or damaged data usually throws CryptographicException at the
			// padding check.
			byte[] cipher = Convert.FromBase64String(cipherText);
			using (Aes aes = CreateAes(keySource))
			{
				// AES has a 128-bit block, so the IV is the first 16 bytes and the rest is
				// ciphertext.
				byte[] iv = new byte[aes.BlockSize / 8];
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
		/// 鍵の元になる文字列から鍵を作り、AES を用意する
		/// </summary>
		private static Aes CreateAes(string keySource)
		{
			Aes aes = new AesManaged();
			using (SHA256 sha = SHA256.Create())
			{
				// SHA-256 yields 32 bytes, which selects AES-256. The same source string always
				// yields the same key, which is why Decrypt can rebuild it.
				aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(keySource));
			}
			return aes;
		}
	}
}
