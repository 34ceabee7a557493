/*
 * Manages a working folder under the system temp path for each instance and offers file helpers
 * around it. The constructor first deletes any earlier folder of the same name, after clearing
 * read-only attributes through IoUtility, and then creates it empty. CabToFile extracts cab
 * archives into subfolders of it, and DeleteTempDir removes it. The copy helpers raise FileCopying
 * after each file is written, and Delete raises FileDeleting after each file is removed. The zip
 * helpers use DotNetZip with Shift_JIS names, and extraction rejects entries whose path would
 * leave the target folder.
 */
using System;
using System.IO;
using Ionic.Zip;
using System.Security.Cryptography;
using System.Text;

namespace PRIDARO.NX.Management.Tools.IO
{
	/// <summary>
	/// ファイル・フォルダ操作のユーティリティです。
	/// </summary>
	public class FileUtility
	{
		///--------------------------------------------
		/// イベント
		///--------------------------------------------
		/// <summary>
		/// ファイルコピーするとき
		/// </summary>
		public event FileSystemEventHandler FileCopying;

		/// <summary>
		/// ファイルが削除されるとき
		/// </summary>
		public event FileSystemEventHandler FileDeleting;

		///--------------------------------------------
		/// クラス変数
		///--------------------------------------------
		//=======================================================
		//temporaryにあるディレクトリ一時ディレクトリのフォルダ
		//=======================================================
		private DirectoryInfo tempInfo;

		//======================================================
		//ランダムなファイル名を作成するのに使用する乱数の初期化
		//======================================================
		private System.Random random;
		///--------------------------------------------
		/// コンストラクタ
		/// 
		///--------------------------------------------
		/// <summary>
		/// FileUtilityコンストラクタ
		/// </summary>
		public FileUtility(string tempDirName)
		{
			// 製品ごとのテンポラリを出力する
			string dirPath = Path.Combine(Path.GetTempPath(), tempDirName);
			// フォルダが存在したら、それを削除する
			if (Directory.Exists(dirPath))
			{
				//=====================================================
				// 差分インストールでテンポラリフォルダにコピーした
				// ファイルは、読み込み専用になっているので、通常の
				// 属性に変更して、削除を行う
				//=====================================================

				// 指定したファイルおよびディレクトリの属性を変更する
				IoUtility.ReadOnlyRelease(dirPath);

				// ディレクトリとその中身を削除する
				Directory.Delete(dirPath, true);
			}
			// 一時ディレクトリの初期化
			tempInfo = Directory.CreateDirectory(dirPath);
			//================================================
			//ランダムなファイル名を作成するのに使用する
			//1回だけ実行しても、複数回実行しても同じものが
			//作られることを防ぐためにTicksをシードに使用する
			//================================================
			random = new Random(unchecked((int)DateTime.Now.Ticks));
		}

		/// <summary>
		/// このFileUtilityが生成したテンポラリフォルダを削除します
		/// </summary>
		public void DeleteTempDir()
		{
			// The path is taken before deleting so that the existence check below still has a name
			// to test once tempInfo's folder is gone.
			string dirPath = tempInfo.FullName;
			// 指定したファイルおよびディレクトリの属性を変更する
			IoUtility.ReadOnlyRelease(dirPath);
			// 一時ディレクトリの削除
			tempInfo.Delete(true);
			// ディレクトリが残っていた場合は削除する
			if (Directory.Exists(dirPath))
			{
				// This is a second attempt for a folder that still exists after tempInfo.Delete,
				// and it throws if the folder still cannot be removed.
				Directory.Delete(dirPath, true);
			}
		}

		/// <summary>
		/// ディレクトリをコピー
		/// </summary>
		/// <param name="sourceDirName"></param>
		/// <param name="destDirName"></param>
		public void FileCopy(string sourceDirName, string destDirName)
		{
			// Creating the destination, along with any missing parents, lets the copy target a
			// path that does not exist yet.
			if (!System.IO.Directory.Exists(destDirName))
			{
				System.IO.Directory.CreateDirectory(destDirName);
			}

			// AllDirectories lists files from every subfolder, but each one is copied straight
			// into destDirName under its bare file name. So a.txt in src\x and a.txt in src\y both
			// become destDirName\a.txt, and the later one overwrites the earlier.
			string[] files = System.IO.Directory.GetFiles(sourceDirName, "*", System.IO.SearchOption.AllDirectories);
			for (int i = 0; i < files.Length; i++)
			{
				string destDirFileName = System.IO.Path.Combine(destDirName, System.IO.Path.GetFileName(files[i]));
				System.IO.FileInfo source = new System.IO.FileInfo(files[i]);
				System.IO.FileInfo dest = source.CopyTo(destDirFileName, true);    // 上書き
				// Read-only is cleared on the copy only, so later overwrites or deletes of it
				// succeed. Setting Normal also drops other attributes such as Hidden, and the
				// source file keeps its attributes.
				if ((System.IO.File.GetAttributes(dest.FullName) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
				{
					System.IO.File.SetAttributes(dest.FullName, System.IO.FileAttributes.Normal);
				}
				if (this.FileCopying != null)
				{
					// The event fires after the copy, with the destination folder and the file
					// name, and its handlers run before the next file is copied.
					this.FileCopying(this, new System.IO.FileSystemEventArgs(System.IO.WatcherChangeTypes.Created, destDirName, System.IO.Path.GetFileName(destDirFileName)));
				}
			}
		}

		/// <summary>
		/// ディレクトリをコピー
		/// </summary>
		/// <param name="sourceDirName"></param>
		/// <param name="destDirName"></param>
		private void FileTopCopy(string sourceDirName, string destDirName)
		{
			if (!System.IO.Directory.Exists(destDirName))
			{
				System.IO.Directory.CreateDirectory(destDirName);
			}

			// TopDirectoryOnly limits this to one level, because DirectoryCopy recurses into
			// subfolders itself and so keeps the tree shape.
			string[] files = System.IO.Directory.GetFiles(sourceDirName, "*", System.IO.SearchOption.TopDirectoryOnly);
			for (int i = 0; i < files.Length; i++)
			{
				string destDirFileName = System.IO.Path.Combine(destDirName, System.IO.Path.GetFileName(files[i]));
				System.IO.FileInfo source = new System.IO.FileInfo(files[i]);
				System.IO.FileInfo dest = source.CopyTo(destDirFileName, true);    // 上書き
				if ((System.IO.File.GetAttributes(dest.FullName) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
				{
					System.IO.File.SetAttributes(dest.FullName, System.IO.FileAttributes.Normal);
				}
				if (this.FileCopying != null)
				{
					this.FileCopying(this, new System.IO.FileSystemEventArgs(System.IO.WatcherChangeTypes.Created, destDirName, System.IO.Path.GetFileName(destDirFileName)));
				}
			}
		}

		/// <summary>
		/// ディレクトリをコピー
		/// </summary>
		/// <param name="sourceDirName"></param>
		/// <param name="destDirName"></param>
		public void DirectoryCopy(string sourceDirName, string destDirName)
		{
			// This level's files are copied first, and then each subfolder is recreated under the
			// same name, e.g. src\a\b.txt goes to dest\a\b.txt.
			FileTopCopy(sourceDirName, destDirName);
			foreach (string strDirName in System.IO.Directory.GetDirectories(sourceDirName))
			{
				DirectoryCopy(strDirName, System.IO.Path.Combine(destDirName, System.IO.Path.GetFileName(strDirName)));
			}
		}

		/// <summary>
		/// ディレクトリの読み取り専用属性を解除して削除する
		/// </summary>
		/// <param name="dirPath"></param>
		public void Delete(string dirPath)
		{
			// A missing folder counts as already deleted, and no event is raised.
			if (!System.IO.Directory.Exists(dirPath))
			{
				return;
			}
			// Files are removed one by one first, so that read-only files can go and FileDeleting
			// fires for each one; the recursive delete then removes the emptied folders.
			FileDeleteCore(dirPath);
			System.IO.Directory.Delete(dirPath, true);
		}

		/// <summary>
		/// ファイルの削除
		/// </summary>
		/// <param name="dirPath"></param>
		private void FileDeleteCore(string dirPath)
		{
			// This covers files at every depth, since a read-only file would make File.Delete
			// throw UnauthorizedAccessException.
			string[] files = System.IO.Directory.GetFiles(dirPath, "*", System.IO.SearchOption.AllDirectories);
			for (int i = 0; i < files.Length; i++)
			{
				if ((System.IO.File.GetAttributes(files[i]) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
				{
					System.IO.File.SetAttributes(files[i], System.IO.FileAttributes.Normal);
				}
				System.IO.File.Delete(files[i]);
				// ファイルの削除
				if (this.FileDeleting != null)
				{
					// The event reports the dirPath that was passed in together with the bare file
					// name, even for a file that sat in a subfolder.
					this.FileDeleting(this, new System.IO.FileSystemEventArgs(System.IO.WatcherChangeTypes.Deleted, dirPath, System.IO.Path.GetFileName(files[i])));
				}
			}
			string[] dirs = System.IO.Directory.GetDirectories(dirPath);
			for (int i = 0; i < dirs.Length; i++)
			{
				FileDeleteCore(dirs[i]);
			}
		}

		/// <summary>
		/// cabファイルを解凍して、テンポラリフォルダに出力します
		/// </summary>
		/// <param name="cabFilePath"></param>
		/// <returns>出力したテンポラリファイル</returns>
		public string CabToFile(string cabFilePath)
		{
			// The all-files mask extracts every file in the cab.
			return CabToFile(cabFilePath, "*.*");
		}

		/// <summary>
		/// cabファイルを解凍して、テンポラリフォルダに出力します
		/// </summary>
		/// <param name="cabFilePath"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public string CabToFile(string cabFilePath, string fileName)
		{
			// Only an empty string is replaced by the all-files mask, and null is passed to
			// IoUtility.CabUnCompress unchanged.
			if (fileName == "")
			{
				fileName = "*.*";
			}

			// 一時ファイル名の辞書をランダム生成
			string tempDir = "";
			do
			{
				// Folder names are random non-negative integers, and the loop draws again while a
				// folder of that name exists, so each call gets a new folder such as
				// <temp>\1234567890.
				tempDir = Path.Combine(tempInfo.FullName, random.Next().ToString());
			}
			while (Directory.Exists(tempDir));
			// 一時ディレクトリを辞書から生成
			Directory.CreateDirectory(tempDir);
			// cabファイルをディレクトリに解凍
			IoUtility.CabUnCompress(tempDir, cabFilePath, fileName);
			// The caller gets a folder path, not a file path, and the folder lasts until
			// DeleteTempDir runs or a new FileUtility with the same temp name is constructed.
			return tempDir;
		}

		/// <summary>
		/// cabファイルを解凍して、テンポラリフォルダに出力します
		/// </summary>
		/// <param name="cabFilePath"></param>
		/// <returns>出力したテンポラリファイル</returns>
		public string CabToFile(string cabFilePath, string subDir, string fileName)
		{
			// Unlike the two-argument overload, this one also maps null to the all-files mask.
			if (string.IsNullOrEmpty(fileName))
			{
				fileName = "*.*";
			}

			// 出力先のディレクトリ名を生成
			// tempInfo.FullName is absolute, so Path.Combine below drops the cab's folder; the
			// result is temp\subDir\cabName, e.g. C:\x\a.cab with subDir s gives <temp>\s\a.
			string removTempDir = Path.Combine(tempInfo.FullName, subDir);
			string removeCabFileDir = Path.GetDirectoryName(cabFilePath);
			string removeCabFileName = Path.GetFileNameWithoutExtension(cabFilePath);
			string tempDir = Path.Combine(Path.Combine(removeCabFileDir, removTempDir), removeCabFileName);
			// 一時ディレクトリを生成
			Directory.CreateDirectory(tempDir);
			// cabファイルをディレクトリに解凍
			IoUtility.CabUnCompress(tempDir, cabFilePath, fileName);
			// The folder name depends only on subDir and the cab name, so a repeat call with the
			// same inputs extracts into the same folder rather than a fresh one.
			return tempDir;
		}

		/// <summary>
		/// このFileUtilityが制御しているテンポラリフォルダのパスを返す
		/// </summary>
		public string TempFolderPath
		{
			get
			{
				// This still returns the path after DeleteTempDir, even though the folder no
				// longer exists.
				return this.tempInfo.FullName;
			}
		}

		/// <summary>
		/// Zipファイルの作成
		/// </summary>
		/// <param name="zipFilePath">生成されるzipファイルの名前</param>
		/// <param name="sourceDirName">zipを作成するもととなるフォルダ名</param>
		/// <param name="baseDirName">基準ディレクトリ</param>
		public void createZipFile(string zipFilePath, string sourceDirName, string baseDirName)
		{
			// Nullの場合は空白文字列で埋める
			if (string.IsNullOrEmpty(baseDirName))
			{
				// An empty base places the top-level files at the archive root.
				baseDirName = "";
			}

			using (ZipFile zip = new ZipFile())
			{
				// 日本語ファイル名のため
				zip.AlternateEncoding = Encoding.GetEncoding("shift_jis");
				// AsNecessary applies Shift_JIS only to entry names that the default zip encoding
				// cannot hold, so plain ASCII names are stored as usual.
				zip.AlternateEncodingUsage = ZipOption.AsNecessary;
				// 圧縮率
				zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
				// ファイルの追加
				foreach (string filePath in Directory.GetFiles(sourceDirName))
				{
					// Only the files at the top level are added here, each under baseDirName in
					// the archive.
					zip.AddFile(filePath, baseDirName);
				}

				// フォルダを再帰的に追加
				foreach (string dirPath in Directory.GetDirectories(sourceDirName))
				{
					string dirName = Path.GetFileName(dirPath);
					string dirInDirName = Path.Combine(baseDirName, dirName);
					zip.AddDirectory(dirPath, dirInDirName);
				}
				// Nothing is written to zipFilePath until Save, so a failure while adding files
				// leaves any file already at that path untouched.
				zip.Save(zipFilePath);
			}
		}

		/// <summary>
		/// Zip生成
		/// </summary>
		/// <param name="zipFilePath"></param>
		/// <param name="sourceDirName"></param>
		public void createZipFile(string zipFilePath, string sourceDirName)
		{
			// An empty base puts the entries at the archive root.
			createZipFile(zipFilePath, sourceDirName, string.Empty);
		}

		/// <summary>
		/// Zip解凍
		/// </summary>
		/// <param name="zipFilePath">解凍するzipファイル</param>
		/// <param name="destinationDirName">解凍先のディレクトリ</param>
		public void extructZipFile(string zipFilePath, string destinationDirName)
		{
			if (string.IsNullOrEmpty(destinationDirName))
			{
				// Without a target folder, the entries go next to the zip, e.g. C:\in\a.zip
				// extracts into C:\in.
				destinationDirName = Path.GetDirectoryName(zipFilePath);
			}
			// Entry names are decoded as Shift_JIS, the same encoding createZipFile uses for names
			// outside the default set.
			using (ZipFile zip = ZipFile.Read(zipFilePath, new ReadOptions { Encoding = Encoding.GetEncoding("shift_jis") }))
			{
				// 存在するファイル
				zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
				foreach (ZipEntry existZip in zip)
				{
					// Entry names use '/', so they are turned into this system's separators before
					// building the target path.
					string filePath = Path.Combine(destinationDirName, existZip.FileName.Replace('/', Path.DirectorySeparatorChar));

					// 解凍先ディレクトリの外を指すエントリは扱わない
					if (!IsInsideDirectory(destinationDirName, filePath))
					{
						// Entries are checked one at a time, so any entries before the rejected
						// one are already extracted when this throws.
						throw new InvalidDataException("Zip entry is outside the destination directory: " + existZip.FileName);
					}

					// 読み取り専用になっているファイルは消せない
					if (File.Exists(filePath))
					{
						// Normal is set first because File.Delete fails on a read-only file, and
						// removing the old file lets the entry be written fresh.
						File.SetAttributes(filePath, FileAttributes.Normal);
						File.Delete(filePath);
					}
					// Extract rebuilds the entry's own path under destinationDirName, which is the
					// same path that was checked above.
					existZip.Extract(destinationDirName);
				}
			}
		}

		/// <summary>
		/// パスが基準ディレクトリの内側にあるかを判定する
		/// </summary>
		/// <param name="baseDirName">基準ディレクトリ</param>
		/// <param name="path">判定するパス</param>
		/// <returns>内側にある場合はtrue</returns>
		private static bool IsInsideDirectory(string baseDirName, string path)
		{
			// An empty base resolves against the current directory.
			string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDirName) ? "." : baseDirName);
			if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				// The trailing separator keeps a sibling with a longer name from matching, e.g.
				// base C:\out does not accept C:\output\a.txt.
				fullBase += Path.DirectorySeparatorChar;
			}
			// GetFullPath resolves .. segments, so out\..\x is compared by its real location.
			string fullPath = Path.GetFullPath(path);
			// The comparison ignores case, as Windows paths do, and the base folder itself does
			// not count as inside.
			return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
		}
	}
}
