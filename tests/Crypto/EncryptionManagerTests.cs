/*
 * Round-trips a mixed Japanese and ASCII string through EncryptionManager under the default
 * pattern and each named SecretPattern, and through files: a Shift-JIS input file is encrypted and
 * decrypted, with and without a separate output file. A non-cipher input must fail with a coded
 * NXSystemException.
 */
using System;
using System.IO;
using System.Text;
using PRIDARO.NX.Framework.Utility;
using PRIDARO.NX.Management.Tools.Encryption;
using Xunit;

namespace NX.Tests.Crypto
{
	/// <summary>
	/// 003 暗号化管理（EncryptionManager）のジョブ
	/// </summary>
	public class EncryptionManagerTests
	{
		private const string Plain = "接続パスワード：ｐａｓｓ-123 ＜日本語＞";

		[Fact]
		public void Encrypt_Decrypt_RoundTripForEachPattern()
		{
			string def = EncryptionManager.Encrypt(Plain);
			string db = EncryptionManager.Encrypt(Plain, SecretPattern.DBScript);
			string rm = EncryptionManager.Encrypt(Plain, SecretPattern.RMEncFile);

			// No fragment of the plain text may show in any of the three cipher texts.
			Assert.DoesNotContain("日本語", def + db + rm);
			Assert.NotEqual(def, db);
			Assert.NotEqual(db, rm);
			Assert.NotEqual(def, rm);

			Assert.Equal(Plain, EncryptionManager.Decrypt(def));
			Assert.Equal(Plain, EncryptionManager.Decrypt(db, SecretPattern.DBScript));
			Assert.Equal(Plain, EncryptionManager.Decrypt(rm, SecretPattern.RMEncFile));

			// 各パターンは自分の鍵を持つ: 他のパターンの暗号文から平文は戻らない
			string crossed = null;
			// A wrong pattern may either throw or return other text; Record.Exception swallows a
			// throw, leaving crossed null, so the assert holds in both cases.
			Record.Exception(() => crossed = EncryptionManager.Decrypt(db, SecretPattern.RMEncFile));
			Assert.NotEqual(Plain, crossed);
		}

		[Fact]
		public void EncryptFile_DecryptFile_ShiftJisInput_WithAndWithoutOutFile()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				string input = Path.Combine(dir, "in.txt");
				string enc = Path.Combine(dir, "enc.txt");
				string dec = Path.Combine(dir, "dec.txt");
				File.WriteAllText(input, Plain, Encoding.GetEncoding("shift-jis"));

				string cipher = EncryptionManager.EncryptFile(input, enc, SecretPattern.RMEncFile);
				Assert.Equal(cipher, File.ReadAllText(enc));
				Assert.Equal(Plain, EncryptionManager.DecryptFile(enc, dec, SecretPattern.RMEncFile));
				// 復号化したファイルは入力と同じ Shift-JIS
				Assert.Equal(File.ReadAllBytes(input), File.ReadAllBytes(dec));

				// 出力ファイルが空: 暗号化は入力を上書きし、復号化は何も書かない
				cipher = EncryptionManager.EncryptFile(input, "");
				// With an empty output path, the input file now holds exactly the returned cipher
				// text.
				Assert.Equal(cipher, File.ReadAllText(input));
				Assert.Equal(Plain, EncryptionManager.DecryptFile(input, ""));
				// Decrypting with an empty output path still returns the plain text but leaves the
				// file as cipher text.
				Assert.Equal(cipher, File.ReadAllText(input));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void Decrypt_NotACipherText_Gives00820019()
		{
			var ex = Assert.Throws<NXSystemException>(() => EncryptionManager.Decrypt("これは暗号文ではない", SecretPattern.DBScript));
			// The cipher-text check must fail with this error code, not with a plain format
			// exception.
			Assert.Equal("00820019", ex.ErrorCode);
		}
	}
}
