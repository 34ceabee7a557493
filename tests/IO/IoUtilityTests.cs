/*
 * Tests static IoUtility jobs on a fresh temp tree: path comparison, read-only release, recursive
 * counting and listing, and directory copy. It also round-trips Shift_JIS text through a
 * DES-encrypted file, both to a string and to a file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PRIDARO.NX.Management.Tools.IO;
using Xunit;

namespace NX.Tests.IO
{
	/// <summary>
	/// 003 IoUtility（パス比較、読み取り専用解除、件数、一覧、コピー、DESファイル）
	/// </summary>
	public class IoUtilityTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "NXTests." + Guid.NewGuid().ToString("N"));

		public IoUtilityTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "src", "sub"));
		}

		public void Dispose()
		{
			// Read-only flags are cleared first because a recursive Directory.Delete can fail on
			// read-only files.
			IoUtility.ReadOnlyRelease(dir);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void DirectoryJobs_CompareReleaseCountListCopy()
		{
			string src = Path.Combine(dir, "src");
			string a = Path.Combine(src, "a.txt");
			string b = Path.Combine(src, "sub", "b.txt");
			File.WriteAllText(a, "a");
			File.WriteAllText(b, "b");
			File.WriteAllText(Path.Combine(src, "sub", "c.log"), "c");

			// A trailing slash and a '..' segment still compare equal after normalisation, while a
			// parent and its child do not.
			Assert.True(IoUtility.EqualsDirectoryPath(src + "/", Path.Combine(dir, "src", "sub", "..")));
			Assert.False(IoUtility.EqualsDirectoryPath(src, Path.Combine(src, "sub")));

			File.SetAttributes(b, FileAttributes.ReadOnly);
			IoUtility.ReadOnlyRelease(src);
			Assert.Equal(0, (int)(File.GetAttributes(b) & FileAttributes.ReadOnly));

			// Counting is recursive: a.txt, sub/b.txt and sub/c.log make 3, and a missing folder
			// gives 0 instead of throwing.
			Assert.Equal(3, IoUtility.GetFileCount(src));
			Assert.Equal(0, IoUtility.GetFileCount(Path.Combine(dir, "missing")));
			// The pattern filters across subfolders and returns full paths.
			Assert.Equal(new[] { a, b }, IoUtility.GetFileList(src, "*.txt").OrderBy(p => p).ToArray());

			string copy = Path.Combine(dir, "copy");
			IoUtility.CopyDirectory(src, copy);
			Assert.Equal("b", File.ReadAllText(Path.Combine(copy, "sub", "b.txt")));
			Assert.Equal(3, IoUtility.GetFileCount(copy));
		}

		[Fact]
		public void DesFile_RoundTripsShiftJisText_ToStringAndToFile()
		{
			Encoding sjis = Encoding.GetEncoding("Shift_JIS");
			string plain = Path.Combine(dir, "plain.txt");
			string enc = Path.Combine(dir, "plain.enc");
			string back = Path.Combine(dir, "back.txt");
			const string text = "接続文字列=Server=localhost;ユーザー";
			// 8バイトを超える鍵（鍵の折り込み）
			const string key = "nx-des-key-12345";
			File.WriteAllText(plain, text, sjis);

			IoUtility.EncryptFile(plain, enc, key);
			Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(enc));

			Assert.Equal(text, IoUtility.DecryptFile(enc, key));
			IoUtility.DecryptFile(enc, back, key);
			// Bytes equal to the original show the file overload writes the text back in
			// Shift_JIS.
			Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(back));
		}
	}
}
