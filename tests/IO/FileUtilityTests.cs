/*
 * Drives FileUtility inside its own temporary folder. Each test builds a small source tree holding
 * a read-only file and a Japanese file name, then checks copying, deleting and zip round trips;
 * Dispose removes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using PRIDARO.NX.Management.Tools.IO;
using Xunit;

namespace NX.Tests.IO
{
	/// <summary>
	/// 003 FileUtility（テンポラリ、コピー、削除、zip）
	/// </summary>
	public class FileUtilityTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance per test, so the GUID gives each test its own temp folder.
		/// </summary>
		private readonly FileUtility util = new FileUtility("NXTests." + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			util.DeleteTempDir();
		}

		// temp/src/top.txt（読み取り専用）と temp/src/sub/日本語.txt
		private string MakeSource()
		{
			string src = Path.Combine(util.TempFolderPath, "src");
			Directory.CreateDirectory(Path.Combine(src, "sub"));
			File.WriteAllText(Path.Combine(src, "top.txt"), "top");
			File.WriteAllText(Path.Combine(src, "sub", "日本語.txt"), "日本語");
			File.SetAttributes(Path.Combine(src, "top.txt"), FileAttributes.ReadOnly);
			return src;
		}

		[Fact]
		public void TempFolder_IsMadeAnewOnConstruction_AndDeleted()
		{
			string name = Path.GetFileName(util.TempFolderPath);
			MakeSource();

			// A second instance with the same name must land on the same path and empty it, so
			// construction recreates the folder.
			var again = new FileUtility(name);
			Assert.Equal(util.TempFolderPath, again.TempFolderPath);
			Assert.Empty(Directory.GetFileSystemEntries(again.TempFolderPath));

			again.DeleteTempDir();
			Assert.False(Directory.Exists(again.TempFolderPath));
			// Recreated so the field's folder exists again for Dispose.
			Directory.CreateDirectory(util.TempFolderPath);
		}

		[Fact]
		public void FileCopyFlattens_DirectoryCopyKeepsTree_DeleteClearsReadOnly()
		{
			string src = MakeSource();
			string flat = Path.Combine(util.TempFolderPath, "flat");
			string tree = Path.Combine(util.TempFolderPath, "tree");

			// FileCopy puts files from every subfolder straight into the target and clears the
			// read-only flag, leaving Normal.
			util.FileCopy(src, flat);
			Assert.Equal(new[] { "top.txt", "日本語.txt" }, Directory.GetFiles(flat).Select(Path.GetFileName).OrderBy(n => n).ToArray());
			Assert.Empty(Directory.GetDirectories(flat));
			Assert.Equal(FileAttributes.Normal, File.GetAttributes(Path.Combine(flat, "top.txt")));

			util.DirectoryCopy(src, tree);
			Assert.Equal("日本語", File.ReadAllText(Path.Combine(tree, "sub", "日本語.txt")));
			Assert.True(File.Exists(Path.Combine(tree, "top.txt")));

			util.Delete(src);
			Assert.False(Directory.Exists(src));
			// Deleting a path that is already gone must not throw.
			util.Delete(src);
		}

		[Fact]
		public void Zip_RoundTripsJapaneseNames_AndRejectsEntryOutsideDestination()
		{
			string src = MakeSource();
			string zip = Path.Combine(util.TempFolderPath, "a.zip");
			string dest = Path.Combine(util.TempFolderPath, "dest");

			util.createZipFile(zip, src);
			util.extructZipFile(zip, dest);
			Assert.Equal("日本語", File.ReadAllText(Path.Combine(dest, "sub", "日本語.txt")));
			Assert.Equal("top", File.ReadAllText(Path.Combine(dest, "top.txt")));

			// An entry named ../evil.txt would land beside dest, so extraction must throw
			// InvalidDataException and write nothing outside it.
			string evil = Path.Combine(util.TempFolderPath, "evil.zip");
			using (var z = new ZipFile())
			{
				z.AddEntry("../evil.txt", "x");
				z.Save(evil);
			}
			Assert.Throws<InvalidDataException>(() => util.extructZipFile(evil, dest));
			Assert.False(File.Exists(Path.Combine(util.TempFolderPath, "evil.txt")));
		}
	}
}
