/*
 * Exercises the two data classes against a SQL Server connection opened through the shared
 * database test helper. Each test seeds rows under fresh ids, calls the fill or update methods and
 * compares the rows flattened to sorted text. A finally block removes the ids, so a failed
 * assertion leaves no data behind.
 */
using System;
using System.Data;
using System.Linq;
using NXAuditLogsMigration.Common;
using NXEnvironmentalCollectiveChange;
using Xunit;
using Db = NX.Tests.Database.DatabaseManagerTests;

namespace NX.Tests.EnvironmentalCollectiveChange
{
	/// <summary>
	/// 001 のデータクラス CMIniMstDL / CMInhMstDL（データベースは stubs/Database の代替、接続と試験データは DatabaseManagerTests のもの）
	/// </summary>
	public class SiteDataTests
	{
		/// <summary>
		/// Joins each row's values with spaces and sorts ordinally, so assertions do not depend on
		/// the order the database returns rows in.
		/// </summary>
		private static string[] Rows(DataTable table)
		{
			return table.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).OrderBy(s => s, StringComparer.Ordinal).ToArray();
		}

		[Fact]
		public void Fill_ByEntryIdAndInFull()
		{
			string id = Db.NewId("EC"), other = Db.NewId("EC");
			IDbConnection conn = Db.Open(Db.SQLSERVER);
			try
			{
				Db.AddEntry(conn, id);
				Db.AddEntry(conn, other, 1);
				// C の古い行は B の最新と同じ時刻
				Db.Run(conn, "INSERT INTO SSCM.CMINHMST VALUES (@p0, 'C', 'stale', '1', '0', '0', @p1)", id, new DateTime(2019, 3, 3, 16, 17, 18));
				// Only the newest C row is expected back. The stale one shares B's latest
				// timestamp, which checks that the newest row is chosen per letter and not by one
				// time across the whole entry.
				Db.Run(conn, "INSERT INTO SSCM.CMINHMST VALUES (@p0, 'C', 'current', '3', '0', '0', @p1)", id, new DateTime(2023, 5, 5, 8, 9, 10));

				Assert.Equal(new[] { id + " host-" + id + " site-" + id }, Rows(CMIniMstDL.FillChoiceColumnsByPrimaryKey(conn, Db.SQLSERVER, id)));
				Assert.Equal(new[] { id + " A new 2 1 3", id + " B other 5 0 1", id + " C current 3 0 0" }, Rows(CMInhMstDL.FillChoiceColumnsByParameters(conn, Db.SQLSERVER, id)));
				// An id carrying quotes and an OR clause must match nothing, which holds only if
				// the key is compared as a value rather than pasted into the SQL text.
				Assert.Empty(CMIniMstDL.FillChoiceColumnsByPrimaryKey(conn, Db.ORACLE, id + "' OR '1'='1").Rows);

				Assert.Equal(new[] { id, other }.OrderBy(s => s, StringComparer.Ordinal),
					Rows(CMIniMstDL.FillChoiceColumns(conn, Db.ORACLE)).Where(r => r.StartsWith(id) || r.StartsWith(other)).Select(r => r.Split(' ')[0]));
				// The unfiltered fills return every entry in the tables, so only rows of this
				// test's two ids are compared; other has A and B but no C.
				Assert.Equal(new[] { id + " A new 2 1 3", id + " B other 5 0 1", id + " C current 3 0 0", other + " A new 2 1 3", other + " B other 5 0 1" }.OrderBy(s => s, StringComparer.Ordinal),
					Rows(CMInhMstDL.FillChoiceColumns(conn, Db.ORACLE)).Where(r => r.StartsWith(id) || r.StartsWith(other)));
			}
			finally
			{
				Db.RemoveEntries(conn, id, other);
				DatabaseManager.CloseConnection(conn);
			}
		}

		[Fact]
		public void Update_RenamesEntryInBothTables_ThenHostAndSite_NothingWhenEqual()
		{
			// The renamed id contains a quote, so both updates have to carry it intact; the
			// checking queries double it by hand.
			string id = Db.NewId("EC"), renamed = Db.NewId("E'C");
			IDbConnection conn = Db.Open(Db.SQLSERVER);
			IDbTransaction trans = null;
			try
			{
				Db.AddEntry(conn, id);
				DatabaseManager.BeginTransaction(conn, ref trans);
				CMIniMstDL.UpdateByPrimaryKey(conn, trans, renamed, id);
				CMInhMstDL.UpdateByParameters(conn, trans, renamed, id);
				CMIniMstDL.UpdateByPrimaryKey(conn, trans, renamed, "host'2", "site2");
				DatabaseManager.CommitTransaction(trans);

				DataTable mst = Db.Query(conn, Db.SQLSERVER, "SELECT ENTRY_ID, HOST_NAME, SITE_NAME, INST_STAT_KBN FROM SSCM.CMINIMST WHERE ENTRY_ID IN ('" + id + "', '" + renamed.Replace("'", "''") + "')");
				Assert.Equal(new[] { renamed + " host'2 site2 0" }, Rows(mst));
				// All three rows of the entry move to the new id in CMINHMST, and none are left
				// under the old one.
				Assert.Equal(3, Db.Query(conn, Db.SQLSERVER, "SELECT SYS_ID FROM SSCM.CMINHMST WHERE ENTRY_ID = '" + renamed.Replace("'", "''") + "'").Rows.Count);
				Assert.Empty(Db.Query(conn, Db.SQLSERVER, "SELECT SYS_ID FROM SSCM.CMINHMST WHERE ENTRY_ID = '" + id + "'").Rows);

				// 同じ ID なら文は送られない（接続なしでも何も起きない）
				CMIniMstDL.UpdateByPrimaryKey(null, null, renamed, renamed);
				CMInhMstDL.UpdateByParameters(null, null, renamed, renamed);
			}
			finally
			{
				Db.RemoveEntries(conn, id, renamed);
				DatabaseManager.CloseConnection(conn);
			}
		}
	}
}
