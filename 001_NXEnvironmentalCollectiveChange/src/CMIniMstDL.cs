using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using NXAuditLogsMigration.Common;

namespace NXEnvironmentalCollectiveChange
{
    /// <summary>
    /// Class to mannage the database of the CMINIMST table.
    /// </summary>
    class CMIniMstDL : NXAuditLogsMigration.Common.DatabaseManager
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
        /// Fills with the data that matches the primary key.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        /// <param name="databaseFlag">Set the type of databasesflag(0:Oracle,1:SqlServer).</param>
        /// <param name="entryID">Primary key.</param>
        /// <returns>Execution result.</returns>
        public static DataTable FillChoiceColumnsByPrimaryKey(IDbConnection connection,int databaseFlag,string entryID)
        {
            string strQuery = string.Empty;
            // Filters on the entry ID only, so the result is empty when no environment record
            // exists for it.
            strQuery = @"SELECT ENTRY_ID, HOST_NAME, SITE_NAME FROM SSCM.CMINIMST WHERE Entry_Id = '{0}'";
            DataTable resultDataTable = new DataTable();
            // The entry ID is escaped before being formatted into the quoted literal.
            DatabaseManager.ExecuteQueryNonTransaction(databaseFlag, connection, String.Format(strQuery, EscapeLiteral(entryID)), ref resultDataTable);

            return resultDataTable;
        }

        /// <summary>
        /// Fills with all the data of the table.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        /// <param name="databaseFlag">Set the type of databasesflag(0:Oracle,1:SqlServer).</param>
        /// <returns>Execution result.</returns>
        public static DataTable FillChoiceColumns(IDbConnection connection,int databaseFlag)
        {
            string strQuery = string.Empty;
            // Reads every environment record with no filter. The result grows with the table.
            strQuery = @"SELECT ENTRY_ID, HOST_NAME, SITE_NAME FROM SSCM.CMINIMST";
            DataTable resultDataTable = new DataTable();
            DatabaseManager.ExecuteQueryNonTransaction(databaseFlag, connection, strQuery, ref resultDataTable);

            return resultDataTable;

        }

        /// <summary>
        /// Mannages the CMINIMST table.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        /// <param name="transaction">Transaction.</param>
        /// <param name="newEntryID">New primary key.</param>
        /// <param name="oldEntryID">Current primary key.</param>
        public static void UpdateByPrimaryKey(IDbConnection connection, IDbTransaction transaction
                                                      , string newEntryID, string oldEntryID)
        {
            // When the IDs are equal nothing is executed, and INST_STAT_KBN keeps its current
            // value.
            if (newEntryID != oldEntryID)
            {
                //UPDATE
                string updateQuery = @"UPDATE SSCM.CMINIMST SET ENTRY_ID='{0}',INST_STAT_KBN='0' WHERE ENTRY_ID='{1}'";
                // A rename also sets INST_STAT_KBN to '0' in the same statement, so changing the
                // key always resets that flag. It runs in the caller's transaction, so a later
                // failure there can roll it back together with the history rename.
                DatabaseManager.ExecuteNonQuery(connection, transaction, string.Format(updateQuery, EscapeLiteral(newEntryID), EscapeLiteral(oldEntryID)));
            }

        }

        /// <summary>
        /// Mannages the CMINIMST table.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        /// <param name="transaction">Transaction.</param>
        /// <param name="entryID">Primary key.</param>
        /// <param name="hostName">Host name.</param>
        /// <param name="siteName">Site name.</param>
        public static void UpdateByPrimaryKey(IDbConnection connection, IDbTransaction transaction
                                                      , string entryID, string hostName, string siteName)
        {
            //UPDATE
            string updateQuery = @"UPDATE SSCM.CMINIMST SET HOST_NAME='{0}',SITE_NAME='{1}' WHERE ENTRY_ID='{2}'";
            // The placeholder order is host, site, then entry ID, matching the argument order
            // given to string.Format. HOST_NAME and SITE_NAME are both overwritten even if only
            // one changed. Every value is escaped before being placed in its literal.
            DatabaseManager.ExecuteNonQuery(connection, transaction, string.Format(updateQuery, EscapeLiteral(hostName), EscapeLiteral(siteName), EscapeLiteral(entryID)));

        }

        /// <summary>
        /// Doubles single quotes so the value can be placed inside a SQL string literal.
        /// </summary>
        /// <param name="value">Value to escape.</param>
        /// <returns>Escaped value.</returns>
        private static string EscapeLiteral(string value)
        {
            // Doubles each quote, so a value such as a'b becomes a''b. Null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
