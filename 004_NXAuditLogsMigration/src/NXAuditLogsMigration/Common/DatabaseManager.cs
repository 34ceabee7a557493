/*
 * Static ADO.NET helpers that open SQL Server or Oracle connections and manage transactions on
 * them. They check the audit log tables, read and update the client and version tables, and
 * prepare each database for loading audit log rows. An integer flag, compared with the databaseFlg
 * values, picks the provider factory, the connection string format and the SQL dialect in each
 * call. Callers open a connection with OpenConnection and pass it to every other method. For the
 * transactional methods, they first get a transaction from BeginTransaction on that same
 * connection, then commit or roll it back. Every command gets an 800-second timeout, and the query
 * and update methods that put entry IDs, names or paths into SQL text first pass them through
 * EscapeSqlLiteral or EscapeSqlIdentifier.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;

namespace NXAuditLogsMigration.Common
{
    /// <summary>
    /// Flag values are not read the same way everywhere. OpenConnection and GetDbProviderFactory
    /// treat only 1 as SQL Server and anything else as Oracle. Exist_Check_Table,
    /// RecoveryModeForSql and the Oracle-only methods treat only 0 as Oracle. A value other than 0
    /// or 1 therefore reaches different branches in different methods.
    /// </summary>
    public class DatabaseManager
    {
        /// <summary>
        /// DB種別フラグ
        /// </summary>
        [Flags()]
        public enum databaseFlg { SQLServer = 1, Oracle = 0 }
        //DBコネクション文字列(SQLServr)
        private const string DATABASE_CONNECTION_STRING = "Data Source={0};User ID={1};Password={2};Persist Security Info=False;Initial Catalog=superstream";
        //DBコネクション文字列(Oracle)
        private const string DATABASE_CONNECTION_STRING_ORACLE = "Data Source={0};User ID={1};Password={2};Persist Security Info=False";
        //設定ファイルタグ名(SQLコマンドタイムアウト時間)
        private const string TAG_COMMAND_TIMEOUT = "COMMAND_TIMEOUT";
        //Oracle日付フォーマット
        private const string ORA_DATE_FORMAT = "YYYY/MM/DD HH24:MI:SS";

        /// <summary>
        /// 入力された値でDBへ接続できるかを判定します
        /// </summary>
        /// <param name="databaseFlag">DBサーバー種別</param>
        /// <param name="serverName">DBサーバー名</param>
        /// <param name="user">ユーザー名</param>
        /// <param name="password">パスワード</param>
        /// <returns>true:判定可　false:判定不可</returns>
        public static bool IsConnecitonPossible(int databaseFlag, String serverName, String user, String password)
        {
            //返却値(初期値説は接続失敗)
            bool isConnectionReturn = false;

            //コネクション変数の宣言
            IDbConnection conn = null;

            // Any exception is swallowed by the empty catch and shows up only as false, whether it
            // comes from an unregistered provider, an unreachable server or rejected credentials.
            try
            {
                //DBに接続できるか確認する
                //接続に失敗したら例外が発生する
                OpenConnection(ref conn, databaseFlag, serverName, user, password);
                //DBを閉じる
                CloseConnection(conn);
                //接続成功
                isConnectionReturn = true;
            }
            //接続失敗
            catch
            {
            }

            // The test connection is closed before true is returned and is not handed back, so a
            // working session must be opened again with OpenConnection.
            return isConnectionReturn;
        }
        /// <summary>
        /// DBへ接続する>
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="databaseFlag">DBサーバー種別</param>
        /// <param name="serverName">DBサーバー名</param>
        /// <param name="user">ユーザー名</param>
        /// <param name="password">パスワード</param>
        /// <returns>true:成功　false:失敗</returns>
        public static bool OpenConnection(ref IDbConnection connection, int databaseFlag, String serverName, String user, String password)
        {
            //接続成功
            bool isConnectionReturn = true;

            //コネクション文字列
            string connectionString = string.Empty;

            // Only flag 1 selects the SQL Server format, which fixes Initial Catalog to
            // superstream; any other value uses the Oracle format, where serverName is the Oracle
            // data source and no catalog is set. Persist Security Info=False keeps the password
            // out of ConnectionString once the connection is open.
            if (databaseFlag == (int)databaseFlg.SQLServer)
            {
                //SQLServerで接続
                //文字列作成
                connectionString = String.Format(DATABASE_CONNECTION_STRING, serverName, user, password);
            }
            else
            {
                //Oracleで接続
                //文字列作成
                connectionString = String.Format(DATABASE_CONNECTION_STRING_ORACLE, serverName, user, password);
            }

            //DataProviderの取得
            DbProviderFactory factory = null;
            // The factory is chosen by the same flag test as the connection string, so the two
            // always belong to the same provider.
            factory = GetDbProviderFactory(databaseFlag);

            //コネクションの接続設定
            connection = factory.CreateConnection();
            // The new object is stored in the caller's ref variable before Open, so if Open
            // throws, the caller still holds the unopened connection.
            connection.ConnectionString = connectionString;
            // Failures surface only as exceptions from GetFactory or Open; nothing here turns them
            // into false.
            connection.Open();

            // Always true when the method returns at all; callers that need a yes-or-no result use
            // IsConnecitonPossible, which catches the exception.
            return isConnectionReturn;
        }
        /// <summary>
        /// DBへの接続を閉じる
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <returns>true：成功　false：失敗</returns>
        public static bool CloseConnection(IDbConnection connection)
        {
            //クローズ失敗
            bool isConnectionReturn = false;

            // Every error is swallowed, including the NullReferenceException from a null
            // connection, so a failed close shows up only as a false return.
            try
            {
                connection.Close();
                isConnectionReturn = true;
            }
            catch
            {
            }

            return isConnectionReturn;
        }
        /// <summary>
        /// トランザクションを開始する
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <returns>true:成功　false:失敗</returns>
        public static bool BeginTransaction(IDbConnection connection, ref IDbTransaction transaction)
        {
            //トランザクション開始確認フラグ
            bool isTransactionReturn = false;

            //トランザクションの開始
            transaction = connection.BeginTransaction();
            // Set to true as soon as BeginTransaction returns; a failure propagates as an
            // exception instead. Every later command meant to run inside this transaction must use
            // the same connection it was started on.
            isTransactionReturn = true;

            return isTransactionReturn;
        }
        /// <summary>
        /// トランザクションをコミットする
        /// </summary>
        /// <param name="transaction">トランザクション</param>
        /// <returns>true：成功　false：失敗</returns>
        public static bool CommitTransaction(IDbTransaction transaction)
        {
            // Commit errors are not caught, so the caller sees the exception and can then call
            // RollbackTransaction, which swallows its own errors.
            transaction.Commit();

            return true;
        }
        /// <summary>
        /// トランザクションをロールバックする
        /// </summary>
        /// <param name="transaction">トランザクション</param>
        /// <returns>true：成功　false：失敗</returns>
        public static bool RollbackTransaction(IDbTransaction transaction)
        {
            //トランザクションロールバック失敗
            bool isTransactionReturn = false;

            // Rollback errors are swallowed, for example when the transaction is already
            // completed, so calling this from an error handler does not replace the exception
            // being handled; the result is then false.
            try
            {
                transaction.Rollback();
                //トランザクションロールバック成功
                isTransactionReturn = true;
            }
            catch
            {
            }

            return isTransactionReturn;
        }
        /// <summary>
        /// 監査ログ用テーブルの存在チェック
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="databaseFlag">DBサーバー種別</param>
        /// <returns>取得件数</returns>
        public static int Exist_Check_Table(IDbConnection connection, int databaseFlag)
        {
            //Oracle時のチェック対象のテーブル名
            string tableOracle = "'CMAUTLOG', 'CMPAGLOG', 'CMCOMLOG'";
            //SQLServer時のチェック対象のテーブル名
            string tableServer = "OBJECT_ID('SSCM.CMAUTLOG'), OBJECT_ID('SSCM.CMPAGLOG'), OBJECT_ID('SSCM.CMCOMLOG')";
            string sql = string.Empty;
            //取得結果のテーブル名の列位置
            int colIndex = 1;

            // 返り値
            int returnValue = -1;
            //クエリ実行結果格納用のDataTable
            DataTable returnData = new DataTable();

            // Only flag 0 takes the Oracle query; any other value is treated as SQL Server. The
            // catch below rethrows unchanged, so every error reaches the caller.
            try
            {
                //テーブル存在チェック用のSQLの作成
                if (databaseFlag == (int)databaseFlg.Oracle)
                {
                    //Oracleの場合
                    sql = "SELECT * FROM ALL_TABLES WHERE TABLE_NAME in ({0})";
                    // ALL_TABLES lists the tables visible to the user, and TABLE_NAME is its
                    // second column, hence colIndex 1.
                    returnValue = ExecuteQueryNonTransaction(databaseFlag, connection, String.Format(sql, tableOracle), ref returnData);
                }
                else
                {
                    //SQLServerの場合
                    sql = "SELECT * FROM sys.objects WHERE object_id in ({0})";
                    // OBJECT_ID turns each schema-qualified name into an id, or NULL when the
                    // table is absent, so the IN list matches only the tables that exist.
                    returnValue = ExecuteQueryNonTransaction(databaseFlag, connection, String.Format(sql, tableServer), ref returnData);
                    // The first column of sys.objects is name, which holds the table name without
                    // its schema.
                    colIndex = 0;
                }

                string targetTable = "CMAUTLOG CMPAGLOG CMCOMLOG";
                // Exactly three rows are required. Otherwise each name that was found is erased
                // from the list above, leaving only the missing ones. If only CMAUTLOG exists, the
                // message lists " CMPAGLOG CMCOMLOG" with a leading space.
                if (returnData.Rows.Count != 3)
                {
                    for (int i = 0; i < returnData.Rows.Count; i++)
                    {
                        targetTable = targetTable.Replace(returnData.Rows[i][colIndex].ToString(), "");
                    }

                    throw new Exception(string.Format("監査ログテーブル：{0} が存在しません。", targetTable));
                }

                // This is the row count returned by Fill, so 3 when the check passes.
                return returnValue;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 監査ログ用テーブルのSELECT文チェックを行う
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="databaseFlag">DBサーバー種別</param>
        public static void Select_Check_Table(IDbConnection connection, int databaseFlag)
        {
            //チェック対象のテーブル
            string[] tableServer = { "SSCM.CMAUTLOG", "SSCM.CMPAGLOG", "SSCM.CMCOMLOG" };
            //共通のSQLテキスト
            string sql = string.Empty;

            //テーブルチェック用のSQLの作成
            sql = "SELECT * FROM {0}";
            // Each table is read in full with SELECT * and the rows are thrown away; the loop only
            // proves the query runs. A missing table or a missing SELECT permission throws from
            // Fill and stops the loop at the first failing table.
            foreach (string table in tableServer)
            {
                //クエリ実行結果格納用のDataTable
                DataTable returnData = new DataTable();
                //テーブルの情報取得
                ExecuteQueryNonTransaction(databaseFlag, connection, String.Format(sql, table), ref returnData);
            }
        }
        /// <summary>
        /// 引数のエントリーIDに対するCMINHMSTの最新バージョン情報を取得する
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="databaseFlag">DBサーバー種別</param>
        /// <param name="entryID">対象のエントリーID</param>
        /// <returns>取得情報DataTable</returns>
        public static DataTable GetByEntryIDCMINHMST(IDbConnection connection, int databaseFlag, string entryID)
        {
            string sql = string.Empty;

            // Each row is compared with the latest INST_TIME of its own SYS_ID under the entry, so
            // a row of another SYS_ID that shares that timestamp is not returned.
            sql = "SELECT ENTRY_ID, SYS_ID, INST_PRODUCT, MJR_VER, MNR_VER, RVSN FROM SSCM.CMINHMST H\r\n" +
                           "                             WHERE ENTRY_ID = '{0}' And INST_TIME = (SELECT Max(INST_TIME) FROM SSCM.CMINHMST WHERE ENTRY_ID = '{1}' And SYS_ID = H.SYS_ID)";

            //Select文の作成
            //エントリーID毎に格納されている最新のバージョン情報が格納されていること
            //クエリを実行し、返却データ格納用のDataTableに格納する
            DataTable returnData = new DataTable();

            // The same escaped entry ID fills both placeholders, the outer filter and the
            // subquery. An ID such as A'B is sent as 'A''B'. If several rows of one SYS_ID share
            // the maximum INST_TIME, all of them are returned.
            ExecuteQueryNonTransaction(databaseFlag, connection, String.Format(sql, EscapeSqlLiteral(entryID), EscapeSqlLiteral(entryID)), ref returnData);

            // An entry ID with no rows gives an empty table, not null.
            return returnData;
        }
        /// <summary>
        /// CMINHMSTの全確認電文を取得する
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="databaseFlag">DBサーバー種別</param>
        /// <returns>取得情報DataTable</returns>
        public static DataTable GetAllCMINHMST(IDbConnection connection, int databaseFlag)
        {
            string sql = string.Empty;

            // Latest rows are taken per SYS_ID and ENTRY_ID; each row is compared with the maximum
            // INST_TIME of its own SYS_ID and ENTRY_ID.
            sql = "SELECT ENTRY_ID, SYS_ID, INST_PRODUCT, MJR_VER, MNR_VER, RVSN FROM SSCM.CMINHMST H\r\n" +
                           "                             WHERE INST_TIME = (SELECT Max(INST_TIME) FROM SSCM.CMINHMST WHERE SYS_ID = H.SYS_ID And Entry_ID = H.ENTRY_ID)";

            //Select文の作成
            //全確認電文情報が格納されていること
            //クエリを実行し、返却データ格納用のDataTableに格納する
            DataTable returnData = new DataTable();

            // If several rows of one SYS_ID and ENTRY_ID pair share the maximum INST_TIME, every
            // tied row is returned.
            ExecuteQueryNonTransaction(databaseFlag, connection, sql, ref returnData);

            return returnData;
        }
        /// <summary>
        /// 引数のエントリーIDに対するCMINIMSTの情報を取得する
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="databaseFlag">DBサーバー種別</param>
        /// <param name="entryID">対象のエントリーID</param>
        /// <returns>取得情報DataTable</returns>
        public static DataTable GetByEntryIDCMINIMST(IDbConnection connection, int databaseFlag, string entryID)
        {
            string sql = string.Empty;

            //Select文の作成
            //エントリーIDで対象クライアントを絞り込んでいること
            //クエリを実行し、返却データ格納用のDataTableに格納する
            sql = "SELECT ENTRY_ID, HOST_NAME, SITE_NAME FROM SSCM.CMINIMST WHERE Entry_Id = '{0}'";
            DataTable returnData = new DataTable();
            // Returns every CMINIMST row with that entry ID, which may be none or several.
            ExecuteQueryNonTransaction(databaseFlag, connection, String.Format(sql, EscapeSqlLiteral(entryID)), ref returnData);

            return returnData;
        }
        /// <summary>
        /// 全データのバージョン情報を取得する
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="databaseFlag">DBサーバー種別</param>
        /// <returns>取得情報DataTable</returns>
        public static DataTable GetAllCMINIMST(IDbConnection connection, int databaseFlag)
        {
            string sql = string.Empty;
            //Select文の作成
            //エントリーID,ホスト名とサイト第１名が格納されていること
            //クエリを実行し、返却データ格納用のDataTableに格納する
            sql = "SELECT ENTRY_ID, HOST_NAME, SITE_NAME FROM SSCM.CMINIMST";
            DataTable returnData = new DataTable();
            // Reads the whole table with no filter or ordering.
            ExecuteQueryNonTransaction(databaseFlag, connection, sql, ref returnData);

            return returnData;
        }
        /// <summary>
        /// エントリーIDの更新
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="newEntryID">更新エントリーID</param>
        /// <param name="keyEntryID">対象エントリーID</param>
        public static void UpdateOfEntryID(IDbConnection connection, IDbTransaction transaction, string newEntryID, string keyEntryID)
        {
            //変更後と変更前の値が異なる場合
            if (newEntryID != keyEntryID)
            {
                // Equal IDs skip both statements, so no command is sent. The comparison is ordinal
                // and case-sensitive, so IDs that differ only in case are still updated.
                string sql = string.Empty;

                //CMINIMST(安全性テーブル)でエントリーIDの更新
                sql = "UPDATE SSCM.CMINIMST SET ENTRY_ID='{0}' WHERE ENTRY_ID='{1}'";
                // CMINIMST is updated first and CMINHMST second, both in the caller's transaction.
                // Nothing here commits or rolls back, so if the second statement fails, the
                // caller's rollback must undo the first.
                ExecuteNonQuery(connection, transaction, String.Format(sql, EscapeSqlLiteral(newEntryID), EscapeSqlLiteral(keyEntryID)));

                //CMINHMST(バージョン管理テーブル)でエントリーIDの更新
                sql = "UPDATE SSCM.CMINHMST SET ENTRY_ID='{0}' WHERE ENTRY_ID='{1}'";
                ExecuteNonQuery(connection, transaction, String.Format(sql, EscapeSqlLiteral(newEntryID), EscapeSqlLiteral(keyEntryID)));
            }
        }
        /// <summary>
        ///  ホストの更新
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="entryID">エントリーID</param>
        /// <param name="hostName">ホスト名</param>
        /// <param name="siteName">サイト第１名</param>
        public static void UpdateOfNames(IDbConnection connection, IDbTransaction transaction, string entryID, string hostName, string siteName)
        {
            string sql = string.Empty;

            //CMINIMST(安全性テーブル)でホスト名とサイト第１名の更新
            sql = "UPDATE SSCM.CMINIMST SET HOST_NAME='{0}',SITE_NAME='{1}' WHERE ENTRY_ID='{2}'";
            // Every CMINIMST row with the entry ID gets the same host and site name. No matching
            // row is not an error, and the affected-row count is discarded.
            ExecuteNonQuery(connection, transaction, String.Format(sql, EscapeSqlLiteral(hostName), EscapeSqlLiteral(siteName), EscapeSqlLiteral(entryID)));
        }
        /// <summary>
        /// データ高速化モードにするか、通常モードに戻す
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="databaseFlag">SQLServer切り替えフラグ</param>
        /// <param name="rmode">bulkの採用・非採用</param>
        public static void RecoveryModeForSql(IDbConnection connection, int databaseFlag, bool rmode)
        {
            // Only flag 0 skips the change; any other value sends the SQL Server statement.
            if (databaseFlag == (int)databaseFlg.Oracle)
            {
                return;
            }

            string sql = "ALTER DATABASE superstream SET RECOVERY {0}";
            // true switches the superstream database to BULK_LOGGED before a load, and false
            // restores FULL. The statement runs with no transaction because SQL Server rejects
            // ALTER DATABASE inside one, and the login needs ALTER permission on the database.
            if (rmode)
            {
                //Sql Serverの高速化採用
                ExecuteNonQueryNonTransaction(connection, string.Format(sql, "BULK_LOGGED"));
            }
            else
            {
                //Sql Serverの通常動作時
                ExecuteNonQueryNonTransaction(connection, string.Format(sql, "FULL"));
            }
        }

        /// <summary>
        /// データの挿入を行うクエリを実行する(BULK INSERT)
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="tableName">テーブル名</param>
        /// <param name="dataFilePath">データファイルパス</param>
        /// <param name="errDataFile">エラーファイルパス</param>
        public static void BulkInsertForSQLServer(IDbConnection connection, IDbTransaction transaction, string tableName, string dataFilePath, string errDataFile)
        {
            //SQLサーバー用のクエリ
            string sql = "BULK INSERT\r\n" +
                                "                                [superstream].[SSCM].[{0}] \r\n" +
                                "                               FROM\r\n" +
                                "                                '{1}'\r\n" +
                                "                               WITH (\r\n" +
                                "                                DATAFILETYPE = 'widechar'\r\n" +
                                "                                ,CHECK_CONSTRAINTS\r\n" +
                                "                                ,ORDER (ENT_TIME)\r\n" +
                                "                                ,FIELDTERMINATOR = '\\t'\r\n" +
                                "                                ,ROWTERMINATOR = '\\n'\r\n" +
                                "                                ,MAXERRORS = 10000\r\n" +
                                "                                ,ERRORFILE = '{2}'\r\n" +
                                "                               )";

            //クエリの実行
            ExecuteNonQuery(connection, transaction, String.Format(sql, EscapeSqlIdentifier(tableName), EscapeSqlLiteral(dataFilePath), EscapeSqlLiteral(errDataFile)));
        }
        /// <summary>
        /// Oracle DB用の日付フォーマットの設定
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="databaseFlag">SQLServer切り替えフラグ</param>
        public static void SetOracleDateFormat(IDbConnection connection, IDbTransaction transaction, int databaseFlag)
        {
            // Any flag other than 0 returns without sending anything. NLS_DATE_FORMAT applies to
            // this session, that is to this connection only, and controls how date text in
            // YYYY/MM/DD HH24:MI:SS form converts to and from DATE values. Each new connection
            // needs this call again.
            if (databaseFlag != (int)databaseFlg.Oracle)
            {
                return;
            }

            //Oracle用のクエリ
            //（YYYY/MM/DD HH24:MI:SS）形式に日時が格納されるように指定
            string sql = "ALTER SESSION SET NLS_DATE_FORMAT='{0}'";

            //クエリ実行
            ExecuteNonQuery(connection, transaction, String.Format(sql, ORA_DATE_FORMAT));
        }
        /// <summary>
        /// Oracleログ用テーブルをnLoggingに変更
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="shubetsuType"></param>
        /// <param name="shubetsu"></param>
        public static void SetTableLoggingPropertyForOracle(IDbConnection connection, IDbTransaction transaction, int shubetsuType, int shubetsu, int databaseFlag)
        {
            if (databaseFlag != (int)databaseFlg.Oracle)
            {
                return;
            }

            //テーブル名
            string tableName = "";
            // 1, 2 and 3 select CMAUTLOG, CMCOMLOG and CMPAGLOG, the same mapping as
            // InsertForOracle. Any other value leaves the table name empty, and the ALTER TABLE
            // text then names no table.
            switch (shubetsuType)
            {
                //annai.datに入っているテーブル
                case 1:
                    tableName = "SSCM.CMAUTLOG";
                    break;
                case 2:
                    tableName = "SSCM.CMCOMLOG";
                    break;
                case 3:
                    tableName = "SSCM.CMPAGLOG";
                    break;
            }

            //種別
            string logging = "";
            // 0 restores LOGGING and 1 sets NOLOGGING, which mainly affects direct-path
            // operations; any other value leaves the clause empty. ALTER TABLE is DDL, and Oracle
            // commits the session's open transaction implicitly when it runs.
            switch (shubetsu)
            {
                case 0:
                    logging = "LOGGING";
                    break;
                case 1:
                    logging = "NOLOGGING";
                    break;
            }

            //Oracle用のクエリ
            string sql = "ALTER TABLE \r\n" +
                                  "                                  {0} {1}";

            //クエリ実行
            ExecuteNonQuery(connection, transaction, String.Format(sql, tableName, logging));
        }
        /// <summary>
        /// Insert文を実行する
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="shubetsuType">種別</param>
        /// <param name="auditLogItemParam">監査ログ情報</param>
        /// <param name="databaseFlag">DBフラグ</param>
        /// <returns>なし</returns>
        /// <remarks>なし</remarks>
        public static void InsertForOracle(IDbConnection connection, IDbTransaction transaction, int shubetsuType, NGLogReferenceACAuditLogItemParam auditLogItemParam, int databaseFlag)
        {
            // Any flag other than 0 returns without inserting.
            if (databaseFlag != (int)databaseFlg.Oracle)
            {
                return;
            }

            //SQL
            //テーブル名
            string tableName = "";
            // tableName is declared outside the try so that the catch can put it into the
            // diagnostic text.
            try
            {
                // Same mapping as SetTableLoggingPropertyForOracle; an unmatched type leaves the
                // name empty. The :Name placeholders are Oracle bind variables, and
                // ExecuteNonQuery adds the parameters in this same order. With no column list, the
                // five values fill the table's columns in their defined order.
                switch (shubetsuType)
                {
                    //annai.datに入っているテーブル
                    case 1:
                        tableName = "SSCM.CMAUTLOG";
                        break;
                    case 2:
                        tableName = "SSCM.CMCOMLOG";
                        break;
                    case 3:
                        tableName = "SSCM.CMPAGLOG";
                        break;
                }
                //Oracle用のクエリ
                string sql = string.Format("INSERT INTO {0} VALUES (:KaiCode,:UsrID,:MachineName,:Timestamp,:Message)", tableName);

                //クエリ実行
                ExecuteNonQuery(connection, transaction, sql, auditLogItemParam);
            }
            catch (Exception e)
            {
                //SQL作成
                string errSql = string.Empty;
                try
                {
                    // The diagnostic text puts the values between quotes for the error log and is
                    // not executed here. A null Timestamp is written as ''. The original exception
                    // goes into ErrException and this text into ErrSql; the thrown exception sets
                    // neither Message nor InnerException.
                    errSql=string.Format(
                        "INSERT INTO {0} VALUES ('{1}','{2}','{3}','{4}','{5}');"
                        , tableName
                        , auditLogItemParam.KaiCode
                        , auditLogItemParam.UsrID
                        , auditLogItemParam.MachineName
                        , auditLogItemParam.Timestamp
                        , auditLogItemParam.Message
                        );
                }
                catch (Exception) 
                {
                    // This is reached, for example, when auditLogItemParam is null: the insert
                    // fails with a NullReferenceException, and reading its properties here fails
                    // again.
                    errSql = "SQL文字列作成時にエラーが発生しました。";
                }

                //SQL情報込みエラー
                throw new NXAuthLogException()
                {
                    ErrException = e
                    ,
                    ErrSql = errSql
                };
            }
        }
        /// <summary>
        /// DBプロバイダファクトリを取得する
        /// </summary>
        /// <param name="databaseFlag">DBサーバー種別</param>
        /// <returns>DBプロバイダファクトリ</returns>
        private static DbProviderFactory GetDbProviderFactory(int databaseFlag)
        {
            // The factory is looked up on every call and never cached.
            string providerInvariantName = "";
            //DataProviderで指定されている<system.data>タグを取得
            DbProviderFactories.GetFactoryClasses();

            // Only 1 selects SqlClient; any other value selects the Oracle provider.
            if (databaseFlag == (int)databaseFlg.SQLServer)
            {
                providerInvariantName = "System.Data.SqlClient";
            }
            else
            {
                providerInvariantName = "Oracle.DataAccess.Client";
            }
            // GetFactory finds the invariant name among the providers registered in configuration
            // and throws if it is not registered, so Oracle use needs Oracle.DataAccess.Client
            // installed and registered.
            return DbProviderFactories.GetFactory(providerInvariantName);
        }
        /// <summary>
        /// SQL文字列リテラルに埋め込む値の単一引用符をエスケープする
        /// </summary>
        /// <param name="value">埋め込む値</param>
        /// <returns>エスケープ後の値</returns>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubles single quotes so a value stays inside its '...' literal: A'B becomes A''B.
            // Null passes through, and String.Format writes a null argument as an empty string, so
            // the literal becomes ''. Used for entry IDs, host and site names, and the BULK INSERT
            // file paths.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 角括弧で囲む識別子の閉じ括弧をエスケープする
        /// </summary>
        /// <param name="value">識別子</param>
        /// <returns>エスケープ後の識別子</returns>
        private static string EscapeSqlIdentifier(string value)
        {
            // Doubles closing brackets so a name stays inside [...]: a]b becomes a]]b.
            // BulkInsertForSQLServer places the escaped table name in [superstream].[SSCM].[...].
            // It loads a widechar file of tab-separated fields and newline rows, sorted by
            // ENT_TIME, within the caller's transaction. The file and error paths are opened by
            // the SQL Server service, not by this process, and the load is cancelled after more
            // than 10000 rejected rows.
            return value == null ? null : value.Replace("]", "]]");
        }
        /// <summary>
        /// SQLを実行（トランザクションあり）
        /// </summary>
        /// <param name="databaseFlag">DB切り替え用フラグ</param>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="sql">SQL文</param>
        /// <param name="returnData">返却用データテーブル</param>
        public static int ExecuteQuery(int databaseFlag
                                        , IDbConnection connection
                                        , IDbTransaction transaction
                                        , String sql
                                        , ref DataTable returnData)
        {
            //DBプロバイダファクトリを取得
            DbProviderFactory factory = GetDbProviderFactory(databaseFlag);

            //コネクションからコマンドビルダを作成し、プロパティにクエリ、トランザクションを設定する

            int timeout = 800;

            //コマンドオブジェクト作成
            IDbCommand command = connection.CreateCommand();
            // When the connection has an open transaction, SqlClient rejects any command whose
            // Transaction is not set to it, so the caller's transaction must be attached here.
            command.Transaction = transaction;
            command.CommandText = sql;

            //Command Timeout 800
            command.CommandTimeout = timeout;

            //ファクトリよりデータアダプタを作成し、プロパティにコマンドビルダを設定する
            DbDataAdapter adapter = factory.CreateDataAdapter();
            // The cast is needed because SelectCommand takes a DbCommand. The adapter comes from
            // the factory for databaseFlag, which must be the provider that created the
            // connection. Fill opens a closed connection and closes it again, leaves an open one
            // open, appends rows to returnData in place and returns the number added.
            adapter.SelectCommand = (DbCommand)command;

            //データアダプタよりクエリを実行し、結果を引数データへ格納する
            return adapter.Fill(returnData);
        }
        /// <summary>
        /// SQLを実行（トランザクションなし）
        /// </summary>
        /// <param name="databaseFlag">DB切り替え用フラグ</param>
        /// <param name="connection">コネクション</param>
        /// <param name="sql">SQL文</param>
        /// <param name="returnData">返却用データテーブル</param>
        public static int ExecuteQueryNonTransaction(int databaseFlag
                                        , IDbConnection connection
                                        , String sql
                                        , ref DataTable returnData)
        {
            //DBプロバイダファクトリを取得
            DbProviderFactory factory = GetDbProviderFactory(databaseFlag);

            //コネクションからコマンドビルダを作成し、プロパティにクエリを設定する

            int timeout = 800;

            //コマンドオブジェクト作成
            IDbCommand command = connection.CreateCommand();
            // No transaction is attached, so on SqlClient this may be used only while the
            // connection has no pending transaction; the table checks and lookups depend on that.
            command.CommandText = sql;

            //Command Timeout 800
            command.CommandTimeout = timeout;

            //ファクトリよりデータアダプタを作成し、プロパティにコマンドビルダを設定する
            DbDataAdapter adapter = factory.CreateDataAdapter();
            // Rows are appended to any rows already in returnData; each caller here passes a new
            // table.
            adapter.SelectCommand = (DbCommand)command;

            //データアダプタよりクエリを実行し、結果を引数データへ格納する
            return adapter.Fill(returnData);
        }
        /// <summary>
        /// 更新系データを挿入するクエリを実行する
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="sql">SQL文字列</param>
        /// <param name="auditLogItemParam">挿入データ</param>
        private static int ExecuteNonQuery(IDbConnection connection, IDbTransaction transaction, String sql, NGLogReferenceACAuditLogItemParam auditLogItemParam)
        {
            //コネクションからコマンドビルダを作成し、プロパティにクエリ、トランザクションを設定する
            IDbCommand command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = sql;

            int timeout = 800;
            //Command Timeout 800
            command.CommandTimeout = timeout;

            // Parameters are added in the order of the placeholders in InsertForOracle's VALUES
            // list. The Oracle provider binds by position unless told to bind by name, so this
            // order must not change. The names carry no colon.
            IDbDataParameter KaiCode = command.CreateParameter();
            KaiCode.DbType = System.Data.DbType.String;
            KaiCode.ParameterName = "KaiCode";
            // A null property is sent as DBNull. The item class's constructor sets the strings to
            // empty, so null appears only if a caller sets it, and Oracle stores an empty string
            // as NULL anyway.
            if (auditLogItemParam.KaiCode == null)
            {
                KaiCode.Value = System.DBNull.Value;
            }
            else
            {
                KaiCode.Value = auditLogItemParam.KaiCode;
            }
            KaiCode.Size = 0;

            command.Parameters.Add(KaiCode);

            IDbDataParameter UsrID = command.CreateParameter();
            UsrID.DbType = System.Data.DbType.String;
            UsrID.ParameterName = "UsrID";
            if (auditLogItemParam.UsrID == null)
            {
                UsrID.Value = System.DBNull.Value;
            }
            else
            {
                UsrID.Value = auditLogItemParam.UsrID;
            }
            UsrID.Size = 0;
            command.Parameters.Add(UsrID);

            IDbDataParameter MachineName = command.CreateParameter();
            MachineName.DbType = System.Data.DbType.String;
            MachineName.ParameterName = "MachineName";
            if (auditLogItemParam.MachineName == null)
            {
                MachineName.Value = System.DBNull.Value;
            }
            else
            {
                MachineName.Value = auditLogItemParam.MachineName;
            }
            MachineName.Size = 0;
            command.Parameters.Add(MachineName);

            IDbDataParameter Timestamp = command.CreateParameter();
            // The timestamp is sent as DbType.Date, and a null Timestamp becomes DBNull like the
            // strings.
            Timestamp.DbType = System.Data.DbType.Date;
            Timestamp.ParameterName = "Timestamp";
            if (auditLogItemParam.Timestamp == null)
            {
                Timestamp.Value = System.DBNull.Value;
            }
            else
            {
                Timestamp.Value = auditLogItemParam.Timestamp;
            }
            Timestamp.Size = 0;
            command.Parameters.Add(Timestamp);

            IDbDataParameter Message = command.CreateParameter();
            Message.DbType = System.Data.DbType.String;
            Message.ParameterName = "Message";
            if (auditLogItemParam.Message == null)
            {
                Message.Value = System.DBNull.Value;
            }
            else
            {
                Message.Value = auditLogItemParam.Message;
            }
            Message.Size = 0;
            command.Parameters.Add(Message);
            //コマンドの実行結果を返す
            return command.ExecuteNonQuery();
        }
        /// <summary>
        /// 更新系データを挿入するクエリを実行する
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        /// <param name="sql">SQL文字列</param>
        /// <returns>実行数</returns>
        public static int ExecuteNonQuery(IDbConnection connection, IDbTransaction transaction, String sql)
        {
            //コネクションからコマンドビルダを作成し、プロパティにクエリ、トランザクションを設定する
            IDbCommand command = connection.CreateCommand();
            // The transaction must belong to connection.
            command.Transaction = transaction;
            command.CommandText = sql;

            // 800 seconds, the same timeout used for every command in this class.
            int timeout = 800;
            //Command Timeout 800
            command.CommandTimeout = timeout;

            //コマンドの実行結果を返す
            return command.ExecuteNonQuery();
        }
        /// <summary>
        /// SQL(非トランザクション)
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="sql">SQL文</param>
        /// <returns></returns>
        public static int ExecuteNonQueryNonTransaction(IDbConnection connection, String sql)
        {
            //コネクションからコマンドビルダを作成し、プロパティにクエリを設定する
            IDbCommand command = connection.CreateCommand();
            // No transaction is attached; RecoveryModeForSql relies on this for ALTER DATABASE.
            // SqlClient returns -1 from ExecuteNonQuery for statements that affect no rows in this
            // sense.
            command.CommandText = sql;

            int timeout = 800;
            //Command Timeout 800
            command.CommandTimeout = timeout;

            //コマンドの実行結果を返す
            return command.ExecuteNonQuery();
        }
    }
}
