/*
 * Reads and writes five string values (Url, VirtualName, SiteEntryName, EntryID and QualeVexNXVer)
 * for one install under HKLM\SOFTWARE\QualeVex\Server\<installName>. Construction opens or creates
 * the key and loads the values into fields. Callers change them through the properties, call
 * SetRegistry to store them, and then call Close to release the key. Static helpers list the
 * install names and the subkeys under SQL Server's Instance Names, and read a Windows service's
 * executable path from its ImagePath value.
 */
using System;
using System.Management;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Web.Administration;
using System.Security.Cryptography;

namespace PRIDARO.NX.Management.Tools.Registry
{
	/// <summary>
	/// ServerRegistry の概要の説明です。
	/// </summary>
	public class ServerRegistry
	{
		///--------------------------------------------
		/// 定数値
		///--------------------------------------------
		// スーパーストリームサーバ側レジストリパス
		private const string SUBKEY_QUALEVEX = @"SOFTWARE\QualeVex\Server\";

		private const string SUBKEY_PRODUCT = "Product";
		private const string REG_SZ_INSTALL_PATH = "InstallPath";
		private const string REG_SZ_REMOTING_PORT = "RemotingPort";

		// スーパーストリームサーバインストール時にレジストリ登録された値を取得するキー
		private const string REG_SZ_SERVER_URL = "Url";
		/// <summary>
		/// GetRegistry reads the REG_DWORD-prefixed names as strings and SetRegistry writes them as
		/// strings, so they are stored as REG_SZ.
		/// </summary>
		private const string REG_DWORD_INSTALL_PRODUCT = "InstallProduct";
		private const string REG_DWORD_VIRTUAL_NAME = "VirtualName";
		private const string REG_DWORD_SITE_ENTRY_NAME = "SiteEntryName";
		private const string REG_DWORD_ENTRY_ID = "EntryID";

                private const string REG_DWORD_QUALEVEX_NX_VER = "QualeVexNXVer";

		// レジストリパス
		private const string SUBKEY_SQL_SERVER = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\";

		// サービス配下のレジストリパス
		private const string SUBKEY_EXECUTE_WINDOWS_SERVICE = @"SYSTEM\CurrentControlSet\Services\";

		// レジストリキー
		private const string IMAGE_PATH = "ImagePath";


		///--------------------------------------------
		/// クラスメソッド
		///--------------------------------------------
		// スーパーストリームレジストリ
		private RegistryKey installKey;

		// 製品名
		private string installName = "";

		// スーパーストリームサーバのURL
		private string serverUrl = "";
		// 仮想ディレクトリ名
		private string virtualName = "";
		// サイト項目名
		private string siteEntryName = "";
		// エントリID
		private string entryID = "";
                //スーパーストリームNXバージョン
                private string qualevexNXVer = "";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ServerRegistry(string installName)
		{
			// The default is writable: CreateSubKey makes the key if missing, and SetRegistry
			// needs a writable key.
			Initialize(installName, false);
		}

		public ServerRegistry(string installName, bool readOnly)
		{
			Initialize(installName, readOnly);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="installName"></param>
		private void Initialize(string installName, bool readOnly)
		{
                        this.installName = installName;

			if (readOnly)
			{
				// An absent key yields null here, so construction fails in GetRegistry, and
				// SetRegistry on a key opened this way throws UnauthorizedAccessException.
				installKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SUBKEY_QUALEVEX + installName);
			}
			else
			{
				installKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(SUBKEY_QUALEVEX + installName);
			}
			// Loading the stored values first means a later SetRegistry writes back the unchanged
			// ones as they were.
			GetRegistry();
		}

		/// <summary>
		/// レジストリのサブキーを削除する。
		/// installNameで指定したサブキーを削除する。
		/// </summary>
		public void DeleteSubKey()
		{
			// The parent is opened writable because deleting a subtree needs write access, and an
			// absent installName subkey makes DeleteSubKeyTree throw ArgumentException.
			using (RegistryKey parentKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(SUBKEY_QUALEVEX))
			{
				parentKey.DeleteSubKeyTree(installName);
			}
		}

		/// <summary>
		/// レジストリを閉じる
		/// </summary>
		public void Close()
		{
			installKey.Close();
		}

		/// <summary>
		/// レジストリに値を設定する
		/// </summary>
		public void SetRegistry()
		{
			// All five values are written every time, including empty strings for any never set,
			// so after the first save every name exists.
			installKey.SetValue(REG_SZ_SERVER_URL, serverUrl);
			installKey.SetValue(REG_DWORD_VIRTUAL_NAME, virtualName);
			installKey.SetValue(REG_DWORD_SITE_ENTRY_NAME, siteEntryName);
			installKey.SetValue(REG_DWORD_ENTRY_ID, entryID);
			installKey.SetValue(REG_DWORD_QUALEVEX_NX_VER, qualevexNXVer);
			//RegistryKey.Flushメソッドは、対象のレジストリキーに対して行われた変更を、その変更を開始したプロセスからの操作によって、即時ディスク (レジストリ) に書き込む
			//Closeメソッドに比べて、親キーや子キーのFlushメソッドが呼び出されることはないため、flushメソッドの実行速度が高速化することが期待される
			installKey.Flush();
		}

		/// <summary>
		/// レジストリから値を取得する
		/// レジストリをキーに、値を取得する
		/// </summary>
		public void GetRegistry()
		{
			// A missing value leaves its field as it is, so calling this again does not undo
			// property changes unless the registry holds a value for that name.
			object objServerUrl = installKey.GetValue(REG_SZ_SERVER_URL);
			if (objServerUrl != null)
			{
				serverUrl = (string)objServerUrl;
			}

			object objVirtualName = installKey.GetValue(REG_DWORD_VIRTUAL_NAME);
			if (objVirtualName != null)
			{
				virtualName = (string)objVirtualName;
			}

			object objSiteEntryName = installKey.GetValue(REG_DWORD_SITE_ENTRY_NAME);
			if (objSiteEntryName != null)
			{
				siteEntryName = (string)objSiteEntryName;
			}

			object objEntryID = installKey.GetValue(REG_DWORD_ENTRY_ID);
			if (objEntryID != null)
			{
				entryID = (string)objEntryID;
			}

                        object objQualevexNXVer = installKey.GetValue(REG_DWORD_QUALEVEX_NX_VER);
                        if (objQualevexNXVer != null)
                        {
                            qualevexNXVer = (string)objQualevexNXVer;
                        }
		}

		/// <summary>
		/// スーパーストリームサーバのURL
		/// </summary>
		public string ServerUrl
		{
			get { return serverUrl; }
			set { serverUrl = value; }
		}

		/// <summary>
		/// 仮想ディレクトリ名
		/// </summary>
		public string VirtualName
		{
			get { return virtualName; }
			set { virtualName = value; }
		}

		/// <summary>
		/// サイト項目名
		/// </summary>
		public string SiteEntryName
		{
			get { return siteEntryName; }
			set { siteEntryName = value; }
		}

		/// <summary>
		/// エントリID
		/// </summary>
		public string EntryID
		{
			get { return entryID; }
			set { entryID = value; }
		}

        /// <summary>
        /// This is stored under QualeVexNXVer by SetRegistry and loaded from there by GetRegistry.
        /// </summary>
        public string QualeVexNXVer
        {
            get { return qualevexNXVer; }
            set { qualevexNXVer = value; }
        }

		/// <summary>
		/// レジストリに登録されているSPの名前を取得する
		/// </summary>
		/// <returns></returns>
		public static string[] GetQualeVexKeys()
		{
			RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SUBKEY_QUALEVEX);

			// レジストリが存在しない場合
			if (regKey == null)
			{
				// Null means the Server key is absent, while an empty array means it exists
				// without installs.
				return null;
			}

			String[] regSubKeyName = regKey.GetSubKeyNames();
			regKey.Close();

			return regSubKeyName;
		}

		/// <summary>
		/// レジストリに登録されているSQLServerのインスタンス名を取得する
		/// </summary>
		/// <returns></returns>
		public static string[] GetSqlServerKeys()
		{
			// This returns null when the SQL Server Instance Names key is absent, and otherwise
			// the names of its subkeys.
			RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SUBKEY_SQL_SERVER);

			// レジストリが存在しない場合
			if (regKey == null)
			{
				return null;
			}

			String[] regSubKeyName = regKey.GetSubKeyNames();
			regKey.Close();

			return regSubKeyName;
		}

		/// <summary>
		/// 各マネージャのインストール先を取得する
		/// </summary>
		/// <returns></returns>
		public static string GetWinServicePath(string serviceName)
		{
			string serviceKeyName = SUBKEY_EXECUTE_WINDOWS_SERVICE + serviceName;

			RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(serviceKeyName);

			if (regKey == null)
			{
				return null;
			}

			// A service key without ImagePath makes GetValue return null, and ToString then throws
			// NullReferenceException.
			string execPath = regKey.GetValue(IMAGE_PATH).ToString();
			regKey.Close();
			// ダブルクォートが付加されていたら削除
			if (!String.IsNullOrEmpty(execPath))
			{
				if (execPath.StartsWith(@""""))
				{
					// Takes the text between the quotes, e.g. "\"C:\\A\\b.exe\" -k" becomes
					// C:\A\b.exe; arguments after the closing quote are dropped.
					execPath = execPath.Split('"')[1];
				}
			}
			// An unquoted value is returned whole with its arguments, e.g. C:\A\b.exe -k stays as
			// it is.
			return execPath;
		}
	}
}
