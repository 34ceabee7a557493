using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using NXAuditLogsMigration.Common;

namespace NXEnvironmentalCollectiveChange
{
    /// <summary>
    /// Class to mannage the database of the CMINHMST table.
    /// </summary>
    class CMInhMstDL : NXAuditLogsMigration.Common.DatabaseManager
    {
        /// <summary>
        /// SQLServer connection string.
        /// </summary>
        private const string DATABASE_CONNECTION_STRING = "Data Source={0};User ID={1};Password={2};Persist Security Info=False;Initial Catalog=qualevex";
        /// <summary>
        /// Oracle connection string.
        /// </summary>
        private const string DATABASE_CONNECTION_STRING_ORACLE = "Data Source={0};User ID={1};Password={2};Persist Security Info=False";

        /// <summary>
        /// Fills with the data that matches the parameter.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        /// <param name="databaseFlag">Set the type of databasesflag(0:Oracle,1:SqlServer).</param>
        /// <param name="entryID">Primary key.</param>
        /// <returns>Execution result.</returns>
        public static DataTable FillChoiceColumnsByParameters(IDbConnection connection,int databaseFlag, string entryID)
        {
            string strQuery = string.Empty;
            // Returns the rows of this entry whose INST_TIME equals the latest install time of the
            // same SYS_ID under the entry, so each system contributes its most recent install record.
            // Equal maximum times can yield several rows for one system.
            strQuery = @"SELECT ENTRY_ID, SYS_ID, INST_PRODUCT, MJR_VER, MNR_VER, RVSN FROM SSCM.CMINHMST H
                             WHERE ENTRY_ID = '{0}' And INST_TIME = (SELECT Max(INST_TIME) FROM SSCM.CMINHMST WHERE ENTRY_ID = '{1}' And SYS_ID = H.SYS_ID)";
            DataTable resultDataTable = new DataTable();
            // The escaped entry ID fills both placeholders, the outer filter and the subquery, so
            // both compare against the same literal.
            DatabaseManager.ExecuteQueryNonTransaction(databaseFlag, connection, string.Format(strQuery, EscapeLiteral(entryID), EscapeLiteral(entryID)), ref resultDataTable);

            return resultDataTable;


        }

        /// <summary>
        /// Fills with the data that matches the parameter.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        /// <param name="databaseFlag">Set the type of databasesflag(0:Oracle,1:SqlServer).</param>
        /// <returns>Execution result.</returns>
        public static DataTable FillChoiceColumns(IDbConnection connection,int databaseFlag)
        {
            string strQuery = string.Empty;
            // Latest install per SYS_ID and ENTRY_ID pair across the whole table, each row compared
            // with the latest time of its own pair, with no entry filter. An empty table gives an
            // empty DataTable.
            strQuery = @"SELECT ENTRY_ID, SYS_ID, INST_PRODUCT, MJR_VER, MNR_VER, RVSN FROM SSCM.CMINHMST H
                             WHERE INST_TIME = (SELECT Max(INST_TIME) FROM SSCM.CMINHMST WHERE SYS_ID = H.SYS_ID And Entry_ID = H.ENTRY_ID)";
            DataTable resultDataTable = new DataTable();
            DatabaseManager.ExecuteQueryNonTransaction(databaseFlag, connection, strQuery, ref resultDataTable);

            return resultDataTable;

        }

        /// <summary>
        /// Mannages the CMINHMST table.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        /// <param name="transaction">Transaction.</param>
        /// <param name="newEntryID">New primary key.</param>
        /// <param name="keyEntryID">Current primary key.</param>
        public static void UpdateByParameters(IDbConnection connection, IDbTransaction transaction
                                                      , string newEntryID, string keyEntryID)
        {
            // When the IDs are equal no statement is sent, so an unchanged key costs no round trip
            // and touches no rows.
            if (newEntryID != keyEntryID)
            {
                //UPDATE
                string updateQuery = @"UPDATE SSCM.CMINHMST SET ENTRY_ID='{0}' WHERE ENTRY_ID='{1}'";
                // Renames every history row of the old entry inside the caller's transaction. Zero
                // matching rows is not treated as an error here.
                DatabaseManager.ExecuteNonQuery(connection, transaction, string.Format(updateQuery, EscapeLiteral(newEntryID), EscapeLiteral(keyEntryID)));
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can be placed inside a SQL string literal.
        /// </summary>
        /// <param name="value">Value to escape.</param>
        /// <returns>Escaped value.</returns>
        private static string EscapeLiteral(string value)
        {
            // Doubles each quote, so O'Brien becomes O''Brien and stays inside the quoted literal.
            // Null passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
