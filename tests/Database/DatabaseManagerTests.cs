/*
 * Runs DatabaseManager against a live database through the providers installed by
 * StandInRegistration, passing the SQLSERVER or ORACLE flag per call. Tests open connections with
 * Open and seed SSCM.CMINIMST and SSCM.CMINHMST rows under fresh ids from NewId via AddEntry. Each
 * then calls one DatabaseManager method and reads the result back with Query or the manager's own
 * getters. Tests that seed rows delete them and close the connection in finally. Rows are matched
 * by their unique ids, so other rows already in the tables do not affect the asserts, and tests
 * that rename a table or change database settings restore them in finally.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using NXAuditLogsMigration;
using NXAuditLogsMigration.Common;
using Stubs.Database;
using Xunit;

namespace NX.Tests.Database
{
	/// <summary>
	/// 004 DatabaseManager のジョブ（SQL Server / Oracle は stubs/Database の PostgreSQL 代替、tests/app.config が登録する）
	/// </summary>
	public class DatabaseManagerTests
	{
		/// <summary>
		/// DatabaseManager takes the database kind as an int, so the enum values are kept as int
		/// constants.
		/// </summary>
		internal const int SQLSERVER = (int)DatabaseManager.databaseFlg.SQLServer;
		internal const int ORACLE = (int)DatabaseManager.databaseFlg.Oracle;
		private const string SERVER = "localhost";

		/// <summary>
		/// A static constructor runs before the class is first used, so the providers are in place
		/// before any test opens a connection.
		/// </summary>
		static DatabaseManagerTests()
		{
			//tests/app.config の代替プロバイダを組み込みの SqlClient に代えて使う
			StandInRegistration.Apply();
		}

		/// <summary>隠されたログイン（UserPasswordDecrypt("") は空）のまま接続する</summary>
		internal static IDbConnection Open(int flag)
		{
			IDbConnection conn = null;
			// OpenConnection fills conn through ref and reports success; the assert stops the
			// caller's test at once, so helpers never get a null connection.
			Assert.True(DatabaseManager.OpenConnection(ref conn, flag, SERVER, "", ""));
			return conn;
		}

		/// <summary>パラメータ付きで SQL を実行する（テストデータ用）</summary>
		internal static void Run(IDbConnection conn, string sql, params object[] values)
		{
			using (IDbCommand command = conn.CreateCommand())
			{
				command.CommandText = sql;
				for (int i = 0; i < values.Length; i++)
				{
					IDbDataParameter p = command.CreateParameter();
					// Parameters are named p0, p1, ... to match @p0, @p1, ... in the SQL text, in
					// the order the values are passed.
					p.ParameterName = "p" + i;
					// ADO.NET providers need DBNull.Value rather than null to send SQL NULL.
					p.Value = values[i] ?? DBNull.Value;
					command.Parameters.Add(p);
				}
				command.ExecuteNonQuery();
			}
		}

		internal static DataTable Query(IDbConnection conn, int flag, string sql)
		{
			DataTable table = new DataTable();
			// ExecuteQueryNonTransaction fills the table through ref; an empty result leaves it
			// with no rows.
			DatabaseManager.ExecuteQueryNonTransaction(flag, conn, sql, ref table);
			return table;
		}

		internal static string NewId(string prefix)
		{
			// Takes 12 hex digits of a hyphenless GUID, e.g. "TX" plus "3f2a9c0b1d4e", so ids from
			// different runs or tests do not collide.
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
		}

		/// <summary>CMINIMST 1 行と CMINHMST（SYS_ID A は 2 回、B は 1 回、days 日ずらした時刻）を作る</summary>
		internal static void AddEntry(IDbConnection conn, string id, int days = 0)
		{
			// Values are positional: ENTRY_ID, HOST_NAME, SITE_NAME and a fourth column fixed to
			// '1'.
			Run(conn, "INSERT INTO SSCM.CMINIMST VALUES (@p0, @p1, @p2, '1')", id, "host-" + id, "site-" + id);
			Run(conn, "INSERT INTO SSCM.CMINHMST VALUES (@p0, 'A', 'old', '1', '0', '0', @p1)", id, new DateTime(2020, 1, 1, 10, 11, 12).AddDays(days));
			// System A gets a 2020 row and a later 2021 row, so "latest per system" queries must
			// pick 'new'; B's single row dates from 2019.
			Run(conn, "INSERT INTO SSCM.CMINHMST VALUES (@p0, 'A', 'new', '2', '1', '3', @p1)", id, new DateTime(2021, 2, 2, 13, 14, 15).AddDays(days));
			Run(conn, "INSERT INTO SSCM.CMINHMST VALUES (@p0, 'B', 'other', '5', '0', '1', @p1)", id, new DateTime(2019, 3, 3, 16, 17, 18).AddDays(days));
		}

		internal static void RemoveEntries(IDbConnection conn, params string[] ids)
		{
			foreach (string id in ids)
			{
				// Each id is cleared from both tables; an id with no rows deletes nothing.
				Run(conn, "DELETE FROM SSCM.CMINIMST WHERE ENTRY_ID = @p0", id);
				Run(conn, "DELETE FROM SSCM.CMINHMST WHERE ENTRY_ID = @p0", id);
			}
		}

		[Fact]
		public void IsConnecitonPossible_TrueForServerFalseForMissingHost()
		{
			Assert.True(DatabaseManager.IsConnecitonPossible(SQLSERVER, SERVER, "", ""));
			Assert.True(DatabaseManager.IsConnecitonPossible(ORACLE, SERVER, "", ""));
			// The .invalid top-level domain is reserved never to resolve, so this must yield false
			// rather than throw.
			Assert.False(DatabaseManager.IsConnecitonPossible(SQLSERVER, "nohost.invalid", "", ""));
		}

		[Fact]
		public void OpenAndClose()
		{
			IDbConnection conn = Open(SQLSERVER);
			Assert.Equal(ConnectionState.Open, conn.State);
			Assert.Equal("superstream", conn.Database);
			Assert.True(DatabaseManager.CloseConnection(conn));
			Assert.Equal(ConnectionState.Closed, conn.State);
			// A null connection gives false instead of an exception.
			Assert.False(DatabaseManager.CloseConnection(null));
		}

		[Fact]
		public void Transaction_CommitKeepsRollbackRestores()
		{
			string id = NewId("TX");
			IDbConnection conn = Open(SQLSERVER);
			try
			{
				AddEntry(conn, id);
				IDbTransaction trans = null;
				Assert.True(DatabaseManager.BeginTransaction(conn, ref trans));
				DatabaseManager.UpdateOfNames(conn, trans, id, "rolled", "back");
				Assert.True(DatabaseManager.RollbackTransaction(trans));
				DataRow row = DatabaseManager.GetByEntryIDCMINIMST(conn, SQLSERVER, id).Rows[0];
				// The rollback must restore the names AddEntry wrote.
				Assert.Equal("host-" + id, row["HOST_NAME"]);
				Assert.Equal("site-" + id, row["SITE_NAME"]);

				DatabaseManager.BeginTransaction(conn, ref trans);
				DatabaseManager.UpdateOfNames(conn, trans, id, "kept", "site");
				Assert.True(DatabaseManager.CommitTransaction(trans));
				// Rolling back an already committed transaction reports false rather than
				// throwing.
				Assert.False(DatabaseManager.RollbackTransaction(trans));
				row = DatabaseManager.GetByEntryIDCMINIMST(conn, SQLSERVER, id).Rows[0];
				Assert.Equal("kept", row["HOST_NAME"]);
				Assert.Equal("site", row["SITE_NAME"]);
			}
			finally
			{
				RemoveEntries(conn, id);
				DatabaseManager.CloseConnection(conn);
			}
		}

		[Fact]
		public void ExistAndSelectCheck_AllThreeTables()
		{
			foreach (int flag in new[] { SQLSERVER, ORACLE })
			{
				IDbConnection conn = Open(flag);
				try
				{
					// All three audit tables are expected to be found under both flags.
					Assert.Equal(3, DatabaseManager.Exist_Check_Table(conn, flag));
					DatabaseManager.Select_Check_Table(conn, flag);
				}
				finally
				{
					DatabaseManager.CloseConnection(conn);
				}
			}
		}

		[Fact]
		public void ExistAndSelectCheck_MissingTableIsNamed()
		{
			IDbConnection admin = Open(SQLSERVER);
			// The table is renamed on a separate connection and renamed back in finally, so later
			// tests still find it.
			Run(admin, "ALTER TABLE SSCM.CMPAGLOG RENAME TO CMPAGLOG_AWAY");
			try
			{
				foreach (int flag in new[] { SQLSERVER, ORACLE })
				{
					IDbConnection conn = Open(flag);
					try
					{
						Exception ex = Assert.ThrowsAny<Exception>(() => DatabaseManager.Exist_Check_Table(conn, flag));
						// Exist_Check_Table must name the missing table in its message, while
						// Select_Check_Table lets the provider's DbException through.
						Assert.Equal("監査ログテーブル： CMPAGLOG  が存在しません。", ex.Message);
						Assert.ThrowsAny<DbException>(() => DatabaseManager.Select_Check_Table(conn, flag));
					}
					finally
					{
						DatabaseManager.CloseConnection(conn);
					}
				}
			}
			finally
			{
				Run(admin, "ALTER TABLE SSCM.CMPAGLOG_AWAY RENAME TO CMPAGLOG");
				DatabaseManager.CloseConnection(admin);
			}
		}

		[Fact]
		public void CMINHMST_LatestRowsPerSystem()
		{
			string id = NewId("IH"), other = NewId("IH");
			IDbConnection conn = Open(SQLSERVER);
			try
			{
				AddEntry(conn, id);
				AddEntry(conn, other, 1);
				// For other, this 2022 row beats its B row from 2019-03-04 (2019-03-03 shifted by
				// one day), so B must give 'newest'.
				Run(conn, "INSERT INTO SSCM.CMINHMST VALUES (@p0, 'B', 'newest', '6', '0', '0', @p1)", other, new DateTime(2022, 4, 4, 19, 20, 21));
				// C の古い行は B の最新と同じ時刻
				Run(conn, "INSERT INTO SSCM.CMINHMST VALUES (@p0, 'C', 'stale', '1', '0', '0', @p1)", id, new DateTime(2019, 3, 3, 16, 17, 18));
				// For id and C, 2023 beats 2019, so 'current' wins; if latest rows were matched by
				// time alone, not per SYS_ID, the stale row would also match B's latest time and
				// appear.
				Run(conn, "INSERT INTO SSCM.CMINHMST VALUES (@p0, 'C', 'current', '3', '0', '0', @p1)", id, new DateTime(2023, 5, 5, 8, 9, 10));

				DataTable byId = DatabaseManager.GetByEntryIDCMINHMST(conn, SQLSERVER, id);
				Assert.Equal(new[] { "A new 2 1 3", "B other 5 0 1", "C current 3 0 0" }, byId.Rows.Cast<DataRow>()
					.Select(r => string.Join(" ", r["SYS_ID"], r["INST_PRODUCT"], r["MJR_VER"], r["MNR_VER"], r["RVSN"])).OrderBy(s => s));

				DataRow[] all = DatabaseManager.GetAllCMINHMST(conn, ORACLE).Rows.Cast<DataRow>()
					.Where(r => (string)r["ENTRY_ID"] == id || (string)r["ENTRY_ID"] == other).ToArray();
				// Both sides are sorted ordinally, so the row order the query returns does not
				// matter.
				Assert.Equal(new[] { id + " A new", id + " B other", id + " C current", other + " A new", other + " B newest" }.OrderBy(s => s, StringComparer.Ordinal),
					all.Select(r => string.Join(" ", r["ENTRY_ID"], r["SYS_ID"], r["INST_PRODUCT"])).OrderBy(s => s, StringComparer.Ordinal));
				// The all-entries query returns six columns, unlike the by-id query read above.
				Assert.Equal(6, all[0].Table.Columns.Count);
			}
			finally
			{
				RemoveEntries(conn, id, other);
				DatabaseManager.CloseConnection(conn);
			}
		}

		[Fact]
		public void CMINIMST_ByEntryIdAndAll()
		{
			string id = NewId("II"), other = NewId("II");
			IDbConnection conn = Open(ORACLE);
			try
			{
				AddEntry(conn, id);
				AddEntry(conn, other);
				DataTable byId = DatabaseManager.GetByEntryIDCMINIMST(conn, ORACLE, id);
				Assert.Single(byId.Rows);
				// The by-id query returns just the three name columns, in table order.
				Assert.Equal(new object[] { id, "host-" + id, "site-" + id }, byId.Rows[0].ItemArray);
				// A null id yields an empty table rather than an error.
				Assert.Empty(DatabaseManager.GetByEntryIDCMINIMST(conn, ORACLE, null).Rows);

				string[] all = DatabaseManager.GetAllCMINIMST(conn, SQLSERVER).Rows.Cast<DataRow>().Select(r => (string)r["ENTRY_ID"]).ToArray();
				Assert.Contains(id, all);
				Assert.Contains(other, all);
			}
			finally
			{
				RemoveEntries(conn, id, other);
				DatabaseManager.CloseConnection(conn);
			}
		}

		[Fact]
		public void UpdateOfEntryIDAndNames_RenameBothTables()
		{
			// The quote in the new id, and in "new'host" below, checks that values with single
			// quotes are stored intact.
			string id = NewId("UE"), renamed = "O'Neil-" + NewId("");
			IDbConnection conn = Open(SQLSERVER);
			try
			{
				AddEntry(conn, id);
				IDbTransaction trans = null;
				DatabaseManager.BeginTransaction(conn, ref trans);
				DatabaseManager.UpdateOfEntryID(conn, trans, renamed, id);
				DatabaseManager.UpdateOfNames(conn, trans, renamed, "new'host", "new-site");
				DatabaseManager.CommitTransaction(trans);

				Assert.Empty(DatabaseManager.GetByEntryIDCMINIMST(conn, SQLSERVER, id).Rows);
				Assert.Empty(DatabaseManager.GetByEntryIDCMINHMST(conn, SQLSERVER, id).Rows);
				Assert.Equal(new object[] { renamed, "new'host", "new-site" }, DatabaseManager.GetByEntryIDCMINIMST(conn, SQLSERVER, renamed).Rows[0].ItemArray);
				// After the id change the history answers under the new id with two rows, the
				// latest for A and for B.
				Assert.Equal(2, DatabaseManager.GetByEntryIDCMINHMST(conn, SQLSERVER, renamed).Rows.Count);

				// 同じ ID なら何も変えない
				DatabaseManager.UpdateOfEntryID(conn, null, renamed, renamed);
				Assert.Single(DatabaseManager.GetByEntryIDCMINIMST(conn, SQLSERVER, renamed).Rows);
			}
			finally
			{
				RemoveEntries(conn, id, renamed);
				DatabaseManager.CloseConnection(conn);
			}
		}

		[Fact]
		public void RecoveryModeForSql_BulkLoggedThenFull_OracleNoOp()
		{
			const string mode = "SELECT recovery_model_desc FROM sys.databases WHERE name = 'superstream'";
			IDbConnection conn = Open(SQLSERVER);
			try
			{
				DatabaseManager.RecoveryModeForSql(conn, SQLSERVER, true);
				Assert.Equal("BULK_LOGGED", Query(conn, SQLSERVER, mode).Rows[0][0]);
				DatabaseManager.RecoveryModeForSql(conn, ORACLE, false);
				// With the Oracle flag the call changes nothing, even when asked to leave
				// bulk-logged mode.
				Assert.Equal("BULK_LOGGED", Query(conn, SQLSERVER, mode).Rows[0][0]);
			}
			finally
			{
				// The finally block puts the database back in FULL mode and checks it, so later
				// runs start from the same state.
				DatabaseManager.RecoveryModeForSql(conn, SQLSERVER, false);
				Assert.Equal("FULL", Query(conn, SQLSERVER, mode).Rows[0][0]);
				DatabaseManager.CloseConnection(conn);
			}
		}

		[Fact]
		public void BulkInsertForSQLServer_LoadsWidecharFile_RefusedRowToErrorFile()
		{
			string kai = NewId("BK");
			string file = Path.Combine(Path.GetTempPath(), kai + ".dat");
			string bad = kai + "\tuser3\tPC-3\tnot-a-date\tbad\r\n";
			File.WriteAllText(file, kai + "\tuser1\tPC-1\t2023-05-06 07:08:09\tlogin\r\n"
				+ bad + kai + "\tuser2\t\t2023-05-06 07:08:10\tメッセージ\\x\r\n", Encoding.Unicode);
			IDbConnection conn = Open(SQLSERVER);
			try
			{
				IDbTransaction trans = null;
				DatabaseManager.BeginTransaction(conn, ref trans);
				DatabaseManager.BulkInsertForSQLServer(conn, trans, "CMCOMLOG", file, file + ".err");
				DatabaseManager.CommitTransaction(trans);

				// LIKE narrows the rows on the server, the exact match keeps this run's rows, and
				// ENT_TIME order puts user1 (07:08:09) before user2 (07:08:10).
				DataRow[] mine = Query(conn, SQLSERVER, "SELECT * FROM SSCM.CMCOMLOG WHERE KAI_CODE LIKE 'BK%' ORDER BY ENT_TIME").Rows.Cast<DataRow>().Where(r => (string)r["KAI_CODE"] == kai).ToArray();
				Assert.Equal(2, mine.Length);
				Assert.Equal(new object[] { kai, "user1", "PC-1", new DateTime(2023, 5, 6, 7, 8, 9), "login" }, mine[0].ItemArray);
				Assert.Equal(DBNull.Value, mine[1]["MACHINE_NAME"]);
				Assert.Equal("メッセージ\\x", mine[1]["MESSAGE"]);
				// The refused row must land in the error file byte for byte, line end included.
				Assert.Equal(bad, File.ReadAllText(file + ".err", Encoding.Unicode));
			}
			finally
			{
				Run(conn, "DELETE FROM SSCM.CMCOMLOG WHERE KAI_CODE = @p0", kai);
				DatabaseManager.CloseConnection(conn);
				File.Delete(file);
				File.Delete(file + ".err");
			}
		}

		[Fact]
		public void SetOracleDateFormat_SetsSessionFormat()
		{
			// With the true argument, current_setting returns NULL for an unset setting instead of
			// raising an error.
			const string format = "SELECT current_setting('oracle.nls_date_format', true)";
			foreach (int flag in new[] { SQLSERVER, ORACLE })
			{
				IDbConnection conn = Open(flag);
				try
				{
					DatabaseManager.SetOracleDateFormat(conn, null, flag);
					object value = Query(conn, flag, format).Rows[0][0];
					// Only the Oracle flag may set the session date format; under the SQL Server
					// flag the value must be anything but this format.
					Assert.Equal(flag == ORACLE, "YYYY/MM/DD HH24:MI:SS".Equals(value));
				}
				finally
				{
					DatabaseManager.CloseConnection(conn);
				}
			}
		}

		[Fact]
		public void SetTableLoggingPropertyForOracle_NologgingThenLogging()
		{
			const string logging = "SELECT LOGGING FROM ALL_TABLES WHERE OWNER = 'SSCM' AND TABLE_NAME = 'CMPAGLOG'";
			IDbConnection conn = Open(ORACLE);
			try
			{
				// The fourth argument 1 turns logging off and 0 back on, per the asserts, but only
				// when the flag is Oracle.
				DatabaseManager.SetTableLoggingPropertyForOracle(conn, null, 3, 1, SQLSERVER);
				Assert.Equal("YES", Query(conn, ORACLE, logging).Rows[0][0]);
				DatabaseManager.SetTableLoggingPropertyForOracle(conn, null, 3, 1, ORACLE);
				Assert.Equal("NO", Query(conn, ORACLE, logging).Rows[0][0]);
			}
			finally
			{
				DatabaseManager.SetTableLoggingPropertyForOracle(conn, null, 3, 0, ORACLE);
				Assert.Equal("YES", Query(conn, ORACLE, logging).Rows[0][0]);
				DatabaseManager.CloseConnection(conn);
			}
		}

		[Fact]
		public void InsertForOracle_StoresNullAndFailureCarriesSql()
		{
			string kai = NewId("IO");
			DateTime at = new DateTime(2024, 7, 8, 9, 10, 11);
			NGLogReferenceACAuditLogItemParam item = new NGLogReferenceACAuditLogItemParam { KaiCode = kai, UsrID = "user", MachineName = null, Timestamp = at, Message = "msg" };
			IDbConnection conn = Open(ORACLE);
			try
			{
				IDbTransaction trans = null;
				DatabaseManager.BeginTransaction(conn, ref trans);
				DatabaseManager.SetOracleDateFormat(conn, trans, ORACLE);
				DatabaseManager.InsertForOracle(conn, trans, 1, item, ORACLE);
				// The same item under the SQL Server flag must insert nothing; the single-row
				// assert below relies on that.
				DatabaseManager.InsertForOracle(conn, trans, 1, item, SQLSERVER);
				DatabaseManager.CommitTransaction(trans);

				DataRow[] rows = Query(conn, ORACLE, "SELECT * FROM SSCM.CMAUTLOG WHERE KAI_CODE LIKE 'IO%'").Rows.Cast<DataRow>()
					.Where(r => (string)r["KAI_CODE"] == kai).ToArray();
				Assert.Single(rows);
				// The null MachineName is stored as SQL NULL.
				Assert.Equal(new object[] { kai, "user", DBNull.Value, at, "msg" }, rows[0].ItemArray);

				// Passing 9 instead of 1 makes the insert fail, and the exception must carry the
				// provider's DbException and the SQL text.
				NXAuthLogException ex = Assert.Throws<NXAuthLogException>(() => DatabaseManager.InsertForOracle(conn, null, 9, item, ORACLE));
				Assert.IsAssignableFrom<DbException>(ex.ErrException);
				// With 9 the table name in the SQL is empty, the null machine name appears as '',
				// and the timestamp is formatted as string.Format renders a DateTime.
				Assert.Equal(string.Format("INSERT INTO  VALUES ('{0}','user','','{1}','msg');", kai, at), ex.ErrSql);
			}
			finally
			{
				Run(conn, "DELETE FROM SSCM.CMAUTLOG WHERE KAI_CODE = @p0", kai);
				DatabaseManager.CloseConnection(conn);
			}
		}
	}
}
