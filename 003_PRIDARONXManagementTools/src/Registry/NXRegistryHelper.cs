/*
 * Reads the Url, VirtualName and SiteEntryName values for one install from
 * HKLM\SOFTWARE\QualeVex\Server\<installName> into fields at construction. The properties read and
 * change only those fields, and nothing here writes them back. The key stays open until Close is
 * called. Static helpers list the installed names and read the IIS major version.
 */
using System;
using Microsoft.Win32;

namespace PRIDARO.NX.Management.Tools.Registry
{
	/// <summary>
	/// NXRegistryHelper の概要の説明です。
	/// </summary>
	public class NXRegistryHelper
	{
		///--------------------------------------------
		/// 定数値
		///--------------------------------------------
		// スーパーストリームserver側レジストリパス
		private const string SUBKEY_QUALEVEX = @"SOFTWARE\QualeVex\Server\";

		// QualeVexサーバインストール時にレジストリ登録された値を取得するキー
		private const string REG_SZ_SERVER_URL = "Url";
		/// <summary>
		/// Despite the DWORD prefix, GetRegistry casts these values to string, so a value stored as
		/// a number throws InvalidCastException.
		/// </summary>
		private const string REG_DWORD_VIRTUAL_NAME = "VirtualName";
		private const string REG_DWORD_SITE_ENTRY_NAME = "SiteEntryName";

		///--------------------------------------------
		/// クラスメソッド
		///--------------------------------------------
		// QualeVexレジストリ
		private RegistryKey installKey;

		// 製品名
		private string installName = "";
		// QualeVexサーバのURL
		private string serverUrl = "";
		// 仮想ディレクトリ名
		private string virtualName = "";
		// サイト項目名
		private string siteEntryName = "";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NXRegistryHelper(string installName)
		{
			// This opens the key for writing and creates it if missing, which needs write access
			// to HKLM.
			Initialize(installName, false);
		}

		public NXRegistryHelper(string installName, bool readOnly)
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
				// OpenSubKey returns null for an absent key, and GetRegistry then throws
				// NullReferenceException during construction.
				installKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SUBKEY_QUALEVEX + installName);
			}
			else
			{
				installKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(SUBKEY_QUALEVEX + installName);
			}
			// Values that are not present keep their empty-string defaults.
			GetRegistry();
		}

		/// <summary>
		/// レジストリのサブキーを削除する。
		/// installNameで指定したサブキーを削除する。
		/// </summary>
		public void DeleteSubKey()
		{
			// DeleteSubKeyTree throws ArgumentException when installName has no subkey, and
			// installKey stays open, so Close is still needed.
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
		/// レジストリから値を取得する
		/// レジストリをキーに、値を取得する
		/// </summary>
		public void GetRegistry()
		{
			// GetValue returns null for a missing name, which is why each read is checked before
			// the cast.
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
		}

		/// <summary>
		/// QualeVexのURL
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
		/// レジストリに登録されているSPの名前を取得する
		/// </summary>
		/// <returns></returns>
		public static string[] GetQualeVexKeys()
		{
			RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SUBKEY_QUALEVEX);

			// レジストリが存在しない場合
			if (regKey == null)
			{
				// Null means the Server key itself is absent, while an empty array means the key
				// exists with no installs under it.
				return null;
			}

			String[] regSubKeyName = regKey.GetSubKeyNames();
			regKey.Close();

			return regSubKeyName;
		}

		/// <summary>
		/// IISのバージョンを取得する
		/// </summary>
		/// <returns></returns>
		public static int GetIISVersion()
		{
			RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\W3SVC\Parameters");

			// レジストリが存在しない場合
			if (regKey == null)
			{
				return -1;
			}

			// A Parameters key without MajorVersion makes this unboxing cast throw
			// NullReferenceException.
			int majorVersion = (int)regKey.GetValue("MajorVersion");
			regKey.Close();
			return majorVersion;
		}
	}
}
