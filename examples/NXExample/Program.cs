using System;
using System.Data;
using NXAuditLogsMigration.Common;
using PRIDARO.NX.Management.Tools.Encryption;
using PRIDARO.NX.Management.Tools.Iis;
using PRIDARO.NX.Management.Tools.Registry;

namespace NXExample
{
	/// <summary>
	/// ライブラリの利用例
	/// サーバレジストリのエントリからサイトを求め、IISのサイトと物理フォルダ、
	/// エントリIDのCMINIMST・CMINHMSTを表示し、文字列を暗号化する
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// 使い方: NXExample.exe [データベースサーバ名]
		/// </summary>
		/// <param name="args">引数</param>
		/// <returns>終了コード</returns>
		private static int Main(string[] args)
		{
			string dbServer = args.Length > 0 ? args[0] : "localhost";
#if STUBS
			// App.config の代替データベースを組み込みの SqlClient に代えて使う
			Stubs.Database.StandInRegistration.Apply();
#endif

			// サーバレジストリのエントリ
			string[] keys = ServerRegistry.GetQualeVexKeys();
			if (keys == null || keys.Length == 0)
			{
				Console.WriteLine("サーバレジストリにエントリがありません。");
				return 1;
			}
			ServerRegistry registry = new ServerRegistry(keys[0], true);
			Console.WriteLine("エントリ: {0} EntryID={1} URL={2}{3}", keys[0], registry.EntryID, registry.ServerUrl, registry.VirtualName);
			Console.WriteLine("サイト: {0}", IisSetUtility.GetSiteName(registry.SiteEntryName));
			registry.Close();

			// IISのサイトと物理フォルダ
			foreach (string site in IisSetUtility.GetSiteInfo())
			{
				Console.WriteLine("IISサイト: {0}", site);
				foreach (string path in IisSetUtility.GetAllPysicalDirectoryInformation(site))
				{
					Console.WriteLine("  {0}", path);
				}
			}

			// エントリIDの導入情報
			IDbConnection conn = null;
			int databaseFlag = (int)DatabaseManager.databaseFlg.SQLServer;
			DatabaseManager.OpenConnection(ref conn, databaseFlag, dbServer, string.Empty, string.Empty);
			foreach (DataRow row in DatabaseManager.GetByEntryIDCMINIMST(conn, databaseFlag, registry.EntryID).Rows)
			{
				Console.WriteLine("CMINIMST: {0}", string.Join(" ", row.ItemArray));
			}
			foreach (DataRow row in DatabaseManager.GetByEntryIDCMINHMST(conn, databaseFlag, registry.EntryID).Rows)
			{
				Console.WriteLine("CMINHMST: {0}", string.Join(" ", row.ItemArray));
			}
			DatabaseManager.CloseConnection(conn);

			// 文字列の暗号化
			string encrypted = EncryptionManager.Encrypt("サンプル文字列");
			Console.WriteLine("暗号化: {0}", encrypted);
			Console.WriteLine("復号化: {0}", EncryptionManager.Decrypt(encrypted));
			return 0;
		}
	}
}
