// Stand-in for the SQL Server (System.Data.SqlClient) and Oracle (Oracle.DataAccess.Client) ADO.NET providers:
// factories that an app.config registers under those invariant names; they hand on to PostgreSQL through Npgsql.
using System.Data.Common;

namespace Stubs.Database
{
    /// <summary>
    /// SQL Server の代替プロバイダファクトリ（PostgreSQL へ接続する）
    /// </summary>
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        /// <summary>
        /// DbProviderFactories が参照するインスタンス
        /// </summary>
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        /// <summary>
        /// コネクションを作成する
        /// </summary>
        public override DbConnection CreateConnection()
        {
            return new StandInConnection(false);
        }

        /// <summary>
        /// データアダプタを作成する
        /// </summary>
        public override DbDataAdapter CreateDataAdapter()
        {
            return new StandInDataAdapter();
        }
    }

    /// <summary>
    /// Oracle の代替プロバイダファクトリ（PostgreSQL へ接続する）
    /// </summary>
    public sealed class OracleStandInFactory : DbProviderFactory
    {
        /// <summary>
        /// DbProviderFactories が参照するインスタンス
        /// </summary>
        public static readonly OracleStandInFactory Instance = new OracleStandInFactory();

        /// <summary>
        /// コネクションを作成する
        /// </summary>
        public override DbConnection CreateConnection()
        {
            return new StandInConnection(true);
        }

        /// <summary>
        /// データアダプタを作成する
        /// </summary>
        public override DbDataAdapter CreateDataAdapter()
        {
            return new StandInDataAdapter();
        }
    }

    /// <summary>
    /// 代替プロバイダのデータアダプタ（SelectCommand に代替コマンドを受ける）
    /// </summary>
    public sealed class StandInDataAdapter : DbDataAdapter
    {
    }
}
