// Stand-in for SqlConnection / OracleConnection: takes their connection strings and hands on to an NpgsqlConnection.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Stubs.Database
{
    /// <summary>
    /// SQL Server / Oracle の接続文字列で PostgreSQL へ接続するコネクション
    /// </summary>
    public sealed class StandInConnection : DbConnection
    {
        /// <summary>
        /// Initial Catalog がない場合のデータベース名
        /// </summary>
        private const string DEFAULT_DATABASE = "superstream";
        /// <summary>
        /// User ID が空の場合のログイン（ループバックで信頼されるサーバー自身のログイン）
        /// </summary>
        private const string DEFAULT_USER = "postgres";

        private readonly NpgsqlConnection inner = new NpgsqlConnection();
        private string connectionString = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isOracle">true:Oracle の代替　false:SQL Server の代替</param>
        public StandInConnection(bool isOracle)
        {
            IsOracle = isOracle;
        }

        /// <summary>
        /// Oracle の代替かどうか
        /// </summary>
        internal bool IsOracle { get; }

        /// <summary>
        /// 接続先の Npgsql コネクション
        /// </summary>
        internal NpgsqlConnection Inner
        {
            get { return inner; }
        }

        /// <summary>
        /// 接続文字列（Data Source, Initial Catalog, User ID, Password, Persist Security Info）
        /// </summary>
        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? string.Empty;
                DbConnectionStringBuilder given = new DbConnectionStringBuilder { ConnectionString = connectionString };
                NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
                builder.Host = Get(given, "Data Source");
                string database = Get(given, "Initial Catalog");
                builder.Database = string.IsNullOrEmpty(database) ? DEFAULT_DATABASE : database;
                string user = Get(given, "User ID");
                builder.Username = string.IsNullOrEmpty(user) ? DEFAULT_USER : user;
                string password = Get(given, "Password");
                if (!string.IsNullOrEmpty(password))
                {
                    builder.Password = password;
                }
                string persist = Get(given, "Persist Security Info");
                if (!string.IsNullOrEmpty(persist))
                {
                    builder.PersistSecurityInfo = bool.Parse(persist);
                }
                inner.ConnectionString = builder.ConnectionString;
            }
        }

        /// <summary>
        /// データベース名
        /// </summary>
        public override string Database
        {
            get { return inner.Database; }
        }

        /// <summary>
        /// サーバー名
        /// </summary>
        public override string DataSource
        {
            get { return inner.Host; }
        }

        /// <summary>
        /// サーバーのバージョン
        /// </summary>
        public override string ServerVersion
        {
            get { return inner.ServerVersion; }
        }

        /// <summary>
        /// 接続状態
        /// </summary>
        public override ConnectionState State
        {
            get { return inner.State; }
        }

        /// <summary>
        /// データベースを切り替える
        /// </summary>
        public override void ChangeDatabase(string databaseName)
        {
            inner.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// 接続を閉じる
        /// </summary>
        public override void Close()
        {
            inner.Close();
        }

        /// <summary>
        /// 接続を開く
        /// </summary>
        public override void Open()
        {
            inner.Open();
        }

        /// <summary>
        /// トランザクションを開始する
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new StandInTransaction(this, inner.BeginTransaction(isolationLevel));
        }

        /// <summary>
        /// コマンドを作成する
        /// </summary>
        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand { Connection = this };
        }

        /// <summary>
        /// 破棄する
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }

        private static string Get(DbConnectionStringBuilder builder, string key)
        {
            object value;
            return builder.TryGetValue(key, out value) ? Convert.ToString(value) : null;
        }
    }

    /// <summary>
    /// 代替コネクションのトランザクション
    /// </summary>
    public sealed class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection connection;

        internal StandInTransaction(StandInConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        /// <summary>
        /// 接続先の Npgsql トランザクション
        /// </summary>
        internal NpgsqlTransaction Inner { get; }

        /// <summary>
        /// 分離レベル
        /// </summary>
        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        /// <summary>
        /// コネクション
        /// </summary>
        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        /// <summary>
        /// コミットする
        /// </summary>
        public override void Commit()
        {
            Inner.Commit();
        }

        /// <summary>
        /// ロールバックする
        /// </summary>
        public override void Rollback()
        {
            Inner.Rollback();
        }
    }
}
