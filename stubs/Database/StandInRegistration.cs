// Part of the SQL Server / Oracle stand-in: .NET Framework and Mono list their own System.Data.SqlClient factory
// first and skip an application configuration entry of the same invariant name; this lets the app.config's
// DbProviderFactories entries (the stand-in's) take the place of the built-in ones.
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace Stubs.Database
{
    /// <summary>
    /// アプリケーション構成ファイルの DbProviderFactories の登録を有効にする
    /// </summary>
    public static class StandInRegistration
    {
        /// <summary>
        /// 構成ファイルで登録されたプロバイダを、同じ invariant 名の組み込みプロバイダに代えて使うようにする
        /// </summary>
        public static void Apply()
        {
            //プロバイダ一覧を構成ファイルから作らせる
            DbProviderFactories.GetFactoryClasses();
            DataTable providers = (DataTable)typeof(DbProviderFactories)
                .GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            DataSet configured = ConfigurationManager.GetSection("system.data") as DataSet;
            if (providers == null || configured == null || !configured.Tables.Contains("DbProviderFactories"))
            {
                return;
            }
            lock (providers)
            {
                foreach (DataRow entry in configured.Tables["DbProviderFactories"].Rows)
                {
                    DataRow row = providers.Rows.Find(entry["InvariantName"]);
                    if (row != null && !Equals(row["AssemblyQualifiedName"], entry["AssemblyQualifiedName"]))
                    {
                        //一覧の列は読み取り専用なので、行を入れ替える
                        providers.Rows.Remove(row);
                        providers.Rows.Add(entry.ItemArray);
                    }
                }
            }
        }
    }
}
