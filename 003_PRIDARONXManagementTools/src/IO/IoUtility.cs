/*
 * Static helpers for Windows file-system and host tasks: comparing directory paths, granting a
 * user rights on a directory (through the cacls tool or through an ACL rule), reading a WMI
 * property of the network adapter, extracting from CAB files, recursive directory walks, and DES
 * file encryption. The two external-tool methods build their command lines through QuoteArgument.
 * The encrypt and decrypt methods both derive DES key and IV through ResizeBytesArray, so the same
 * key string gives the same bytes in both directions. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Collections;
using System.Management;

namespace PRIDARO.NX.Management.Tools.IO
{
    /// <summary>
    /// IO共通クラス。
    /// </summary>
    public class IoUtility
    {
        /// <summary>
        /// Private constructor so the class cannot be instantiated; callers use only the static
        /// members.
        /// </summary>
        private IoUtility()
        {
        }

        #region パス取得

        /// <summary>
        /// パスが同一かどうかをチェックする。
        /// </summary>
        /// <param name="pathA">パスＡ</param>
        /// <param name="pathB">パスＢ</param>
        /// <returns>パスが同一の場合に真を返す。</returns>
        public static bool EqualsDirectoryPath(string pathA, string pathB)
        {
            // GetFullPath resolves relative segments against the current directory, and ToUpper
            // makes the comparison ignore case.
            string realPathA = Path.GetFullPath(pathA).ToUpper();
            string realPathB = Path.GetFullPath(pathB).ToUpper();

            // Combining with "a" evens out a trailing separator, because Path.Combine adds one
            // only when it is missing: "C:\Work" and "c:\work\" both become "C:\WORK\a" and
            // compare equal.
            return Path.Combine(realPathA, "a") == Path.Combine(realPathB, "a");
        }

        #endregion

        #region ###.IO.Process.Directory.CreateDirectazPermission：ディレクトリに権限を付けるためのメソッド

        /// <summary>
        /// ディレクトリに権限を付ける。
        /// </summary>
        /// <param name="dirPath">ディレクトリ。</param>
        /// <param name="user">ユーザー名。</param>
        /// <param name="permission">権限。</param>
        public static void CreateDirectoryPermission(string dirPath, string user, string permission)
        {
            // The directory and any missing parents are created first so that cacls has an
            // existing target.
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // cacls is run only when the OS major version is 5 or higher; on older versions the
            // method only creates the directory.
            if (Environment.OSVersion.Version.Major >= 5)
            {
                // Only one trailing backslash is removed; dirPath must be non-empty to reach here.
                if (dirPath[dirPath.Length - 1] == '\\')
                {
                    dirPath = dirPath.Substring(0, dirPath.Length - 1);
                }
                Process p = new Process();
                p.StartInfo.FileName = "cacls";
                // /e edits the existing ACL instead of replacing it, and /g grants
                // user:permission, with permission passed verbatim after the colon; both arguments
                // go through QuoteArgument.
                p.StartInfo.Arguments = QuoteArgument(dirPath) + " /e /g " + QuoteArgument(user + ":" + permission);
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.Start();
                // Returns after at most 10 seconds whether or not cacls has finished, and the exit
                // code is not read, so a failed grant is not reported.
                p.WaitForExit(10 * 1000);
            }
        }

        /// <summary>
        /// Grants the same kind of right through the .NET ACL API, mapping the Permission enum to
        /// FileSystemRights and the PermissionSetPnt enum to inheritance and propagation flags.
        /// </summary>
        public static void CreateDirectoryPermission(string dirPath, string user, Permission permission, PermissionSetPnt permissionSetPnt)
        {
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
           
            // Appending a backslash and then cutting at the last backslash strips at most one
            // trailing separator: "C:\data" becomes "C:\data\" and then "C:\data", while
            // "C:\data\" also ends as "C:\data".
            if(!dirPath.EndsWith(@"\"))
                dirPath += @"\";

            string folderpath = dirPath;
            int index = folderpath.LastIndexOf('\\');
            DirectoryInfo folder = new DirectoryInfo(folderpath.Remove(index));

            //フォルダの情報を取得する
            System.Security.AccessControl.DirectorySecurity dirsec = folder.GetAccessControl();


            // Read is the fallback that stays in effect for any Permission value the switch does
            // not list.
            System.Security.AccessControl.FileSystemRights fsRights = System.Security.AccessControl.FileSystemRights.Read;
            switch (permission)
            {
                case Permission.FULL_CONTROL:
                    fsRights = System.Security.AccessControl.FileSystemRights.FullControl;                    
                    break;              
                case Permission.MODIFY:
                    fsRights = System.Security.AccessControl.FileSystemRights.Modify;                    
                    break;
                case Permission.READ:
                    fsRights = System.Security.AccessControl.FileSystemRights.Read;                    
                    break;
                case Permission.WRITE:
                    fsRights = System.Security.AccessControl.FileSystemRights.Write;                    
                    break;
                case Permission.READ_WRITE:
                    // READ_WRITE covers data, attributes, extended attributes and reading
                    // permissions, but not Execute, Delete or changing permissions.
                    fsRights = System.Security.AccessControl.FileSystemRights.ReadData |
                               System.Security.AccessControl.FileSystemRights.WriteData |
                               System.Security.AccessControl.FileSystemRights.AppendData |
                               System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes |
                               System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes |
                               System.Security.AccessControl.FileSystemRights.ReadAttributes |
                               System.Security.AccessControl.FileSystemRights.WriteAttributes |
                               System.Security.AccessControl.FileSystemRights.ReadPermissions;                    
                    break;
                case Permission.WRITE_DELETE:
                    // WRITE_DELETE grants write and delete rights without any read rights.
                    fsRights = System.Security.AccessControl.FileSystemRights.WriteData |
                               System.Security.AccessControl.FileSystemRights.AppendData |
                               System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes |
                               System.Security.AccessControl.FileSystemRights.DeleteSubdirectoriesAndFiles |
                               System.Security.AccessControl.FileSystemRights.WriteAttributes |
                               System.Security.AccessControl.FileSystemRights.Delete;
                    break;                
            }
            
            // None/None makes the rule apply to the folder itself only, which is what
            // ONLY_STE_FOLDER and any unlisted value get.
            System.Security.AccessControl.InheritanceFlags inheFlags = System.Security.AccessControl.InheritanceFlags.None;
            System.Security.AccessControl.PropagationFlags proFlags = System.Security.AccessControl.PropagationFlags.None;
            switch (permissionSetPnt)
            {
                // ContainerInherit carries the rule to subfolders and ObjectInherit to files;
                // InheritOnly in the later cases removes it from the folder itself, so
                // SUBFOLDER_AND_FIL affects children only.
                case PermissionSetPnt.STE_FOLDER_AND_SUBFOLDER_AND_FIL:
                    inheFlags = System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                                System.Security.AccessControl.InheritanceFlags.ObjectInherit;
                    proFlags = System.Security.AccessControl.PropagationFlags.None;
                    break;
                case PermissionSetPnt.STE_FOLDER_AND_SUBFOLDER:
                    inheFlags = System.Security.AccessControl.InheritanceFlags.ContainerInherit;
                    proFlags = System.Security.AccessControl.PropagationFlags.None;
                    break;
                case PermissionSetPnt.STE_FOLDER_AND_FIL:
                    inheFlags = System.Security.AccessControl.InheritanceFlags.ObjectInherit;
                    proFlags = System.Security.AccessControl.PropagationFlags.None;
                    break;
                case PermissionSetPnt.SUBFOLDER_AND_FIL:
                    inheFlags = System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                                System.Security.AccessControl.InheritanceFlags.ObjectInherit;
                    proFlags = System.Security.AccessControl.PropagationFlags.InheritOnly;
                    break;
                case PermissionSetPnt.ONLY_SUBFOLDER:
                    inheFlags = System.Security.AccessControl.InheritanceFlags.ContainerInherit;
                    proFlags = System.Security.AccessControl.PropagationFlags.InheritOnly;
                    break;
                case PermissionSetPnt.ONLY_FIL:
                    inheFlags = System.Security.AccessControl.InheritanceFlags.ObjectInherit;
                    proFlags = System.Security.AccessControl.PropagationFlags.InheritOnly;
                    break;
                case PermissionSetPnt.ONLY_STE_FOLDER:                    
                    break;                
            }
            
            // The rule is always an Allow rule; the user string is resolved as an account name
            // when the ACL is written.
            System.Security.AccessControl.FileSystemAccessRule fsar = new System.Security.AccessControl.FileSystemAccessRule(
                user,
                fsRights,
                inheFlags,
                proFlags,
                System.Security.AccessControl.AccessControlType.Allow
                );

            // AddAccessRule merges with an existing rule for the same user and flags; nothing
            // changes on disk until SetAccessControl writes the whole ACL back, which throws if
            // the caller may not change permissions.
            dirsec.AddAccessRule(fsar);
            folder.SetAccessControl(dirsec);
        }

        /// <summary>
        /// Returns the named property of the first IP-enabled adapter WMI reports, or null when
        /// there is none or any step throws, including an unknown property name.
        /// </summary>
        public static object GetNicInfo(string propertyName)
        {
            object retVal = null;
            try
            {
                ManagementScope scope = new ManagementScope(@"root\cimv2");
                // Connecting to the local root\cimv2 namespace; a connection failure falls through
                // to the catch and yields null.
                scope.Connect();

                ObjectQuery query = new ObjectQuery("Select * from Win32_NetworkAdapterConfiguration where IPEnabled=TRUE");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
                foreach (ManagementObject adapter in searcher.Get())
                {
                    retVal = adapter.Properties[propertyName].Value;
                    // Only the first adapter in WMI's enumeration order is used; others are
                    // ignored.
                    break;
                }
            }
            catch
            {
                // Every exception is swallowed here, so callers cannot tell a failure from a
                // property whose value is null.
                retVal = null;
            }
            return retVal;
        }
        #endregion

        #region CAB展開

        /// <summary>
        /// CABファイルを展開する。
        /// </summary>
        /// <param name="dirPath">展開先ディレクトリ。</param>
        /// <param name="cabFilePath">CABファイルパス。</param>
        /// <param name="fileName">展開するファイル名。</param>
        public static void CabUnCompress(string dirPath, string cabFilePath, string fileName)
        {
            // Runs expand.exe from the system folder by full path, extracting the file matched by
            // -F: from the CAB into dirPath; -r is passed through to expand.exe.
            Process p = new Process();
            p.StartInfo.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "expand.exe");
            p.StartInfo.Arguments = QuoteArgument(cabFilePath) + " -r -F:" + QuoteArgument(fileName) + " " + QuoteArgument(dirPath);
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.Start();
            // Waits at most 60 seconds; Close releases the process handle but does not stop a
            // process that is still running, and the exit code is not checked.
            p.WaitForExit(60 * 1000);
            p.Close();
        }

        /// <summary>
        /// コマンドライン引数を引用符で囲む。
        /// </summary>
        /// <param name="value">値。</param>
        /// <returns>引用符で囲んだ値。</returns>
        private static string QuoteArgument(string value)
        {
            // Double quotes are removed so the value cannot close the surrounding quotes early;
            // null becomes an empty quoted string.
            string text = (value ?? string.Empty).Replace("\"", string.Empty);
            // Trailing backslashes are counted and doubled because Windows argument parsing halves
            // backslashes before a closing quote: C:\dir\ becomes "C:\dir\\", which parses back to
            // C:\dir\.
            int backslashCount = text.Length - text.TrimEnd('\\').Length;
            return "\"" + text + new string('\\', backslashCount) + "\"";
        }

        #endregion

		#region 余ったメソッド

		/// <summary>
		/// 読み取り専用属性を解除する。
		/// </summary>
		/// <param name="dirPath">ディレクトリ。</param>
		public static void ReadOnlyRelease(string dirPath)
        {
            // A missing directory is silently ignored.
            if (!Directory.Exists(dirPath))
            {
                return;
            }

            // File.GetAttributes/SetAttributes also work on directories, so the folder's own
            // read-only flag is cleared before its files.
            if ((File.GetAttributes(dirPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                File.SetAttributes(dirPath, File.GetAttributes(dirPath) & ~FileAttributes.ReadOnly);
            }

            string[] fList = Directory.GetFiles(dirPath);
            for (int i = 0; i < fList.Length; i++)
            {
                if ((File.GetAttributes(fList[i]) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(fList[i], File.GetAttributes(fList[i]) & ~FileAttributes.ReadOnly);
                }
            }

            // Recursion handles subdirectories depth-first after the current level's files.
            string[] dList = Directory.GetDirectories(dirPath);
            foreach (string dir in dList)
            {
                ReadOnlyRelease(dir);
            }
        }
        
        /// <summary>
        /// ファイル数を取得する。
        /// </summary>
        /// <param name="dirPath">ディレクトリ。</param>
        /// <returns>ファイル数。</returns>
        public static int GetFileCount(string dirPath)
        {
            // The running total is threaded through the recursion by reference; a missing
            // directory yields 0 and directories themselves are not counted.
            int count = 0;
            GetFileCountCore(dirPath, ref count);
            return count;
        }

        private static void GetFileCountCore(string dirPath, ref int count)
        {
            // Nonexistent paths add nothing instead of throwing.
            if (Directory.Exists(dirPath))
            {
                count = count + Directory.GetFiles(dirPath).Length;
                foreach (string dir in Directory.GetDirectories(dirPath))
                {
                    GetFileCountCore(dir, ref count);
                }
            }           
        }

        /// <summary>
        /// ファイル一覧を取得する。
        /// </summary>
        /// <param name="sourceDir">ディレクトリ。</param>
        /// <param name="searchPattern">検索パターン。</param>
        /// <returns>ファイル一覧。</returns>
        public static string[] GetFileList(string sourceDir, string searchPattern)
        {
            ArrayList fileList = new ArrayList();
            GetFileListCore(sourceDir, searchPattern, ref fileList);
            // The ArrayList is converted to a typed string array only once, after the whole tree
            // has been walked.
            return (string[])fileList.ToArray(typeof(string));
        }

        private static void GetFileListCore(string sourceDir, string searchPattern, ref ArrayList fileList)
        {
            // The search pattern is applied separately in every directory; unlike
            // GetFileCountCore, a missing sourceDir throws here.
            string[] files = Directory.GetFiles(sourceDir, searchPattern);
            for (int i = 0; i < files.Length; i++)
            {
                fileList.Add(files[i]);
            }

            // Each directory's own files are added before descending, so results come out
            // depth-first in enumeration order.
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                GetFileListCore(dir, searchPattern, ref fileList);
            }
        }
      
        /// <summary>
        /// ディレクトリをコピーする。
        /// </summary>
        /// <param name="sourceDirName">コピー元ディレクトリ名。</param>
        /// <param name="destDirName">コピー先ディレクトリ名。</param>
        public static void CopyDirectory(string sourceDirName, string destDirName)
        {
            // Attributes are copied from the source only when the destination folder is newly
            // created; an existing destination keeps its attributes.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
                File.SetAttributes(destDirName, File.GetAttributes(sourceDirName));
            }

            foreach (string filePath in Directory.GetFiles(sourceDirName))
            {
                    // Existing destination files are overwritten.
                    File.Copy(
                       filePath,
                       Path.Combine(destDirName, Path.GetFileName(filePath)),
                       true);
            }

            foreach (string dir in Directory.GetDirectories(sourceDirName))
            {
                // Each subdirectory is copied into a same-named folder under the destination by
                // recursion.
                CopyDirectory(
                    dir,
                    Path.Combine(destDirName, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// ファイルを暗号化する。
        /// </summary>
        /// <param name="sourceFileName">暗号化する対象ファイル名を指定する。</param>
        /// <param name="encFileName">暗号化結果保存ファイル名を指定する。</param>
        /// <param name="key">暗号化キー。</param>
        public static void EncryptFile(string sourceFileName, string encFileName, string key)
        {
            FileStream fs = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read);
            byte[] src = new byte[fs.Length];
            // The whole source file is read into memory in one Read call before encryption starts.
            fs.Read(src, 0, src.Length);
            fs.Close();

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] secretKey = Encoding.UTF8.GetBytes(key);
            // Key and IV are both built from the same UTF-8 key bytes, folded or padded to the
            // provider's key and IV lengths (8 bytes each for DES).
            des.Key = ResizeBytesArray(secretKey, des.Key.Length);
            des.IV = ResizeBytesArray(secretKey, des.IV.Length);

            FileStream wfs = new FileStream(encFileName, FileMode.Create, FileAccess.Write);
            // The provider's default mode and padding apply, so the output is padded to a multiple
            // of the 8-byte block size.
            ICryptoTransform desencrypt = des.CreateEncryptor();
            CryptoStream cs = new CryptoStream(wfs, desencrypt, CryptoStreamMode.Write);
            cs.Write(src, 0, src.Length);
            // Closing the CryptoStream writes the final padded block and also closes wfs, so the
            // later wfs.Close has nothing left to flush.
            cs.Close();
            wfs.Close();
        }

        /// <summary>
        /// ファイルを復号化する。（文字列）
        /// </summary>
        /// <param name="sourceFileName">復号化する対象ファイル名を指定する。</param>
        /// <param name="key">復号化キー。</param>
        /// <returns></returns>
        public static string DecryptFile(string sourceFileName, string key)
        {
            // Defaults to Shift_JIS for turning the decrypted bytes into text.
            return DecryptFile(sourceFileName, key, Encoding.GetEncoding("Shift_JIS"));
        }

        /// <summary>
        /// ファイルを復号化する。（文字列）
        /// </summary>
        /// <param name="sourceFileName">復号化する対象ファイル名を指定する。</param>
        /// <param name="key">復号化キー。</param>
        /// <param name="enc">キャラクタエンコード。</param>
        /// <returns></returns>
        public static string DecryptFile(string sourceFileName, string key, Encoding enc)
        {
            string decStr = "";

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] secretKey = Encoding.UTF8.GetBytes(key);
            // Key and IV must be derived exactly as in EncryptFile, or decryption yields wrong
            // bytes or a padding error.
            des.Key = ResizeBytesArray(secretKey, des.Key.Length);
            des.IV = ResizeBytesArray(secretKey, des.IV.Length);

            using (FileStream fs = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read))
            {
                ICryptoTransform desdecrypt = des.CreateDecryptor();
                CryptoStream cs = new CryptoStream(fs, desdecrypt, CryptoStreamMode.Read);
                StreamReader sr = new StreamReader(cs, enc);
                // The whole plaintext is decrypted and decoded at once; a wrong key usually
                // surfaces here as a CryptographicException from the padding check.
                decStr = sr.ReadToEnd();

                // クローズ処理（鍵が違い復号に失敗した場合もファイルは using で閉じる）
                sr.Close();
                cs.Close();
                fs.Close();
            }
            return decStr;
        }

        /// <summary>
        /// ファイルを復号化する。（ファイル）
        /// </summary>
        /// <param name="sourceFileName">復号化する対象ファイル名を指定する。</param>
        /// <param name="normalFileName">復号化結果保存ファイル名を指定する。</param>
        /// <param name="key">復号化キー。</param>
        public static void DecryptFile(string sourceFileName, string normalFileName, string key)
        {
            // Defaults to Shift_JIS for both decoding the plaintext and writing the output file.
            DecryptFile(sourceFileName, normalFileName, key, Encoding.GetEncoding("Shift_JIS"));
        }

        /// <summary>
        /// ファイルを復号化する。（ファイル）
        /// </summary>
        /// <param name="sourceFileName">復号化する対象ファイル名を指定する。</param>
        /// <param name="normalFileName">復号化結果保存ファイル名を指定する。</param>
        /// <param name="key">復号化キー。</param>
        /// <param name="enc">キャラクタエンコード。</param>
        public static void DecryptFile(string sourceFileName, string normalFileName, string key, Encoding enc)
        {
            // Decrypts to a string first and then re-encodes it with the same encoding, so bytes
            // not valid in that encoding do not round-trip unchanged.
            string decStr = DecryptFile(sourceFileName, key, enc);
            
            // false means an existing output file is overwritten rather than appended to.
            StreamWriter sw = new StreamWriter(normalFileName, false, enc);
            sw.Write(decStr);
            sw.Flush();
            sw.Close();            
        }

        /// <summary>
        /// Fits the key bytes to a fixed length: shorter input is copied and zero-padded, and
        /// longer input is XOR-folded so byte i lands at position i mod newSize.
        /// </summary>
        private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
        {
            byte[] newBytes = new byte[newSize];

            // For example, 3 key bytes into 8 give those 3 bytes followed by 5 zero bytes.
            if (bytes.Length <= newSize)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[i] = bytes[i];
                }
            }
            else
            {
                int index = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    // For example, 10 key bytes into 8: positions 0 and 1 become b0^b8 and b1^b9,
                    // and positions 2 to 7 hold b2 to b7 unchanged.
                    newBytes[index++] ^= bytes[i];
                    if (index >= newBytes.Length)
                    {
                        index = 0;
                    }
                }
            }
            return newBytes;
        }
        #endregion
    }
}
