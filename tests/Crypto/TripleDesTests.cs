/*
 * Checks NXCOREUtility's 3DES string helpers: a round trip with one key restores the text, while a
 * wrong key, a shortened cipher or a non-Base64 string each give NXApplicationException, and
 * EscapePwdString drops double quotes.
 */
using System;
using PRIDARO.NX.Framework.Utility;
using Xunit;

namespace NX.Tests.Crypto
{
	/// <summary>
	/// 002 NXCOREUtility の 3DES 文字列暗号（ネイティブ PRJECT64）のジョブ
	/// </summary>
	public class TripleDesTests
	{
		private const string Plain = "ユーザー\"管理者\" password";

		[Fact]
		public void TripleDes_RoundTripWithSameKey()
		{
			string cipher = NXCOREUtility.EncryptStringWith3DES(Plain, "鍵文字列-1");
			// The cipher text must be valid, non-empty Base64.
			Assert.NotEmpty(Convert.FromBase64String(cipher));
			Assert.Equal(Plain, NXCOREUtility.DecryptStringWith3DES(cipher, "鍵文字列-1"));
		}

		[Fact]
		public void TripleDes_WrongKeyOrBrokenCipher_GivesNXApplicationException()
		{
			string cipher = NXCOREUtility.EncryptStringWith3DES(Plain, "key-A");
			Assert.Throws<NXApplicationException>(() => NXCOREUtility.DecryptStringWith3DES(cipher, "key-B"));
			// Cutting 4 Base64 characters removes exactly 3 bytes, so the rest still decodes and
			// the failure must come from decryption itself.
			Assert.Throws<NXApplicationException>(() => NXCOREUtility.DecryptStringWith3DES(cipher.Substring(4), "key-A"));
			Assert.Throws<NXApplicationException>(() => NXCOREUtility.DecryptStringWith3DES("not*base64", "key-A"));
		}

		[Fact]
		public void EscapePwdString_DropsDoubleQuotes()
		{
			Assert.Equal("ユーザー管理者 password", NXCOREUtility.EscapePwdString(Plain));
		}
	}
}
