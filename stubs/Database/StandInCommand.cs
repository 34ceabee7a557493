// Stand-in for SqlCommand / OracleCommand: hands the SQL on to an NpgsqlCommand, and carries out on PostgreSQL's
// terms the SQL Server / Oracle statements that PostgreSQL lacks (ALTER DATABASE .. SET RECOVERY, BULK INSERT,
// ALTER SESSION SET NLS_DATE_FORMAT, ALTER TABLE .. LOGGING/NOLOGGING). Any other SQL goes on unchanged.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace Stubs.Database
{
    /// <summary>
    /// 代替コネクションのコマンド
    /// </summary>
    public sealed class StandInCommand : DbCommand
    {
        private const RegexOptions OPTIONS = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        //ALTER DATABASE d SET RECOVERY m (SQL Server)
        private static readonly Regex AlterRecovery = new Regex(@"^\s*ALTER\s+DATABASE\s+(?<db>\[(?:[^\]]|\]\])+\]|\w+)\s+SET\s+RECOVERY\s+(?<mode>FULL|BULK_LOGGED|SIMPLE)\s*;?\s*$", OPTIONS);
        //BULK INSERT t FROM 'file' WITH (...) (SQL Server)
        private static readonly Regex BulkInsert = new Regex(@"^\s*BULK\s+INSERT\s+(?<table>(?:\[(?:[^\]]|\]\])+\]|\w+)(?:\s*\.\s*(?:\[(?:[^\]]|\]\])+\]|\w+))*)\s+FROM\s+'(?<file>(?:[^']|'')*)'\s*(?:WITH\s*\((?<options>.*)\))?\s*;?\s*$", OPTIONS);
        //BULK INSERT の名前の各部分
        private static readonly Regex NamePart = new Regex(@"\[(?<name>(?:[^\]]|\]\])+)\]|(?<name>\w+)");
        //BULK INSERT の WITH の文字列オプション
        private static readonly Regex BulkOption = new Regex(@"(?<key>DATAFILETYPE|FIELDTERMINATOR|ROWTERMINATOR|ERRORFILE)\s*=\s*'(?<value>(?:[^']|'')*)'", OPTIONS);
        //BULK INSERT の WITH の MAXERRORS
        private static readonly Regex BulkMaxErrors = new Regex(@"MAXERRORS\s*=\s*(?<value>\d+)", OPTIONS);
        //ALTER SESSION SET NLS_DATE_FORMAT='f' (Oracle)
        private static readonly Regex AlterSessionDateFormat = new Regex(@"^\s*ALTER\s+SESSION\s+SET\s+NLS_DATE_FORMAT\s*=\s*'(?<format>(?:[^']|'')*)'\s*;?\s*$", OPTIONS);
        //ALTER TABLE t LOGGING|NOLOGGING (Oracle)
        private static readonly Regex AlterTableLogging = new Regex(@"^\s*ALTER\s+TABLE\s+(?<table>[^\s;]+)\s+(?<logging>NOLOGGING|LOGGING)\s*;?\s*$", OPTIONS);

        private readonly NpgsqlCommand inner = new NpgsqlCommand();
        private StandInConnection connection;
        private StandInTransaction transaction;

        /// <summary>
        /// SQL 文
        /// </summary>
        public override string CommandText
        {
            get { return inner.CommandText; }
            set { inner.CommandText = value; }
        }

        /// <summary>
        /// タイムアウト（秒）
        /// </summary>
        public override int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        /// <summary>
        /// コマンドの種類
        /// </summary>
        public override CommandType CommandType
        {
            get { return inner.CommandType; }
            set { inner.CommandType = value; }
        }

        /// <summary>
        /// 更新行への結果の適用方法
        /// </summary>
        public override UpdateRowSource UpdatedRowSource
        {
            get { return inner.UpdatedRowSource; }
            set { inner.UpdatedRowSource = value; }
        }

        /// <summary>
        /// デザイナでの表示
        /// </summary>
        public override bool DesignTimeVisible { get; set; }

        /// <summary>
        /// コネクション
        /// </summary>
        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (StandInConnection)value; }
        }

        /// <summary>
        /// パラメータ
        /// </summary>
        protected override DbParameterCollection DbParameterCollection
        {
            get { return inner.Parameters; }
        }

        /// <summary>
        /// トランザクション
        /// </summary>
        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (StandInTransaction)value; }
        }

        /// <summary>
        /// 実行を取り消す
        /// </summary>
        public override void Cancel()
        {
            inner.Cancel();
        }

        /// <summary>
        /// パラメータを作成する
        /// </summary>
        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
        }

        /// <summary>
        /// 更新系 SQL を実行する
        /// </summary>
        /// <returns>処理件数</returns>
        public override int ExecuteNonQuery()
        {
            Match bulk = BulkInsert.Match(CommandText ?? string.Empty);
            if (bulk.Success)
            {
                return Bulk(bulk);
            }
            return ToRun().ExecuteNonQuery();
        }

        /// <summary>
        /// 問い合わせを実行する
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ToRun().ExecuteReader(behavior);
        }

        /// <summary>
        /// 問い合わせの最初の値を返す
        /// </summary>
        public override object ExecuteScalar()
        {
            return ToRun().ExecuteScalar();
        }

        /// <summary>
        /// 準備する
        /// </summary>
        public override void Prepare()
        {
            ToRun().Prepare();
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

        /// <summary>
        /// 実行する Npgsql コマンド（PostgreSQL にない文は PostgreSQL の文に置き換える）
        /// </summary>
        private NpgsqlCommand ToRun()
        {
            // Each rewrite below applies only when the whole text is that one statement; a batch
            // that holds one of them goes to PostgreSQL as written.
            string sql = CommandText ?? string.Empty;
            Match match = AlterRecovery.Match(sql);
            // The mode is only recorded as a setting, which new sessions read; unlike SQL Server,
            // no logging behaviour of the database changes.
            if (match.Success)
            {
                //復旧モデルはデータベースの設定 sqlserver.recovery_model に記録する（sys.databases が表示する）
                return Attach(new NpgsqlCommand(string.Format("ALTER DATABASE {0} SET sqlserver.recovery_model = '{1}'",
                    Quote(Unbracket(match.Groups["db"].Value)), match.Groups["mode"].Value.ToUpperInvariant())));
            }
            match = AlterSessionDateFormat.Match(sql);
            if (match.Success)
            {
                //日付書式はセッションの設定 oracle.nls_date_format にする
                NpgsqlCommand command = Attach(new NpgsqlCommand("SELECT set_config('oracle.nls_date_format', @format, false)"));
                command.Parameters.AddWithValue("format", match.Groups["format"].Value.Replace("''", "'"));
                return command;
            }
            match = AlterTableLogging.Match(sql);
            // Unlike Oracle, where NOLOGGING affects only direct-path loads, an UNLOGGED
            // PostgreSQL table is not written to the write-ahead log at all and is emptied after a
            // crash.
            if (match.Success)
            {
                //LOGGING/NOLOGGING は LOGGED/UNLOGGED テーブルにする（ALL_TABLES.LOGGING が表示する）
                return Attach(new NpgsqlCommand(string.Format("ALTER TABLE {0} SET {1}", match.Groups["table"].Value,
                    string.Equals(match.Groups["logging"].Value, "LOGGING", StringComparison.OrdinalIgnoreCase) ? "LOGGED" : "UNLOGGED")));
            }
            if (connection != null && connection.IsOracle)
            {
                //Oracle の DATE は時刻まで持つので、DbType.Date の値は timestamp として渡す
                foreach (NpgsqlParameter parameter in inner.Parameters)
                {
                    if (parameter.DbType == DbType.Date)
                    {
                        parameter.NpgsqlDbType = NpgsqlDbType.Timestamp;
                    }
                }
            }
            return Attach(inner);
        }

        /// <summary>
        /// Npgsql コマンドにコネクション、トランザクション、タイムアウトを設定する
        /// </summary>
        private NpgsqlCommand Attach(NpgsqlCommand command)
        {
            // No check is made here, unlike SqlCommand, which throws when its connection has a
            // pending local transaction that the command was not given.
            command.Connection = connection == null ? null : connection.Inner;
            command.Transaction = transaction == null ? null : transaction.Inner;
            command.CommandTimeout = inner.CommandTimeout;
            return command;
        }

        /// <summary>
        /// BULK INSERT: データファイル（widechar は UTF-16）を行と列の区切りで分け、COPY でテーブルへ読み込む。
        /// MAXERRORS か ERRORFILE があれば 1 行ずつ読み込み、PostgreSQL が拒んだ行（データ・制約の誤り）はデータファイルのまま
        /// ERRORFILE に書いて残りを読み込む。拒んだ行が MAXERRORS（無ければ 0）を超えると、何も読み込まずに失敗する。
        /// </summary>
        /// <returns>読み込んだ行数</returns>
        private int Bulk(Match match)
        {
            List<string> parts = new List<string>();
            foreach (Match part in NamePart.Matches(match.Groups["table"].Value))
            {
                parts.Add(Quote(part.Groups["name"].Value.Replace("]]", "]")));
            }
            string file = match.Groups["file"].Value.Replace("''", "'");

            //オプション（既定: char, '\t', '\n'）
            Encoding encoding = Encoding.UTF8;
            string fieldTerminator = "\t";
            string rowTerminator = "\n";
            string errorFile = null;
            // Only DATAFILETYPE, FIELDTERMINATOR, ROWTERMINATOR, ERRORFILE and MAXERRORS are read;
            // others such as FIRSTROW, LASTROW or CODEPAGE are ignored, so a header row that SQL
            // Server would skip with FIRSTROW is loaded as data.
            foreach (Match option in BulkOption.Matches(match.Groups["options"].Value))
            {
                string value = option.Groups["value"].Value.Replace("''", "'");
                switch (option.Groups["key"].Value.ToUpperInvariant())
                {
                    case "DATAFILETYPE":
                        // Any type but widechar, native and widenative included, is read as UTF-8
                        // text, where SQL Server reads char through a code page and the native
                        // types as binary.
                        encoding = value.StartsWith("widechar", StringComparison.OrdinalIgnoreCase) ? Encoding.Unicode : Encoding.UTF8;
                        break;
                    case "FIELDTERMINATOR":
                        fieldTerminator = Unescape(value);
                        break;
                    case "ROWTERMINATOR":
                        rowTerminator = Unescape(value);
                        break;
                    case "ERRORFILE":
                        errorFile = value;
                        break;
                }
            }

            string text;
            // The data file is opened by this client process from its own file system, whereas SQL
            // Server reads the path as the database server sees it.
            using (StreamReader reader = new StreamReader(file, encoding, true))
            {
                text = reader.ReadToEnd();
            }

            //データファイルの行と、その COPY の行
            List<string> rows = new List<string>();
            List<string> copyRows = new List<string>();
            foreach (string row in text.Split(new[] { rowTerminator }, StringSplitOptions.None))
            {
                //行区切り '\n' は CR LF も受ける
                string line = rowTerminator == "\n" ? row.TrimEnd('\r') : row;
                if (line.Length == 0)
                {
                    continue;
                }
                string[] fields = line.Split(new[] { fieldTerminator }, StringSplitOptions.None);
                for (int i = 0; i < fields.Length; i++)
                {
                    //空の値は NULL
                    fields[i] = fields[i].Length == 0 ? @"\N"
                        : fields[i].Replace(@"\", @"\\").Replace("\t", @"\t").Replace("\n", @"\n").Replace("\r", @"\r");
                }
                rows.Add(row);
                copyRows.Add(string.Join("\t", fields));
            }

            string copy = "COPY " + string.Join(".", parts) + " FROM STDIN";
            Match maxErrorsOption = BulkMaxErrors.Match(match.Groups["options"].Value);
            // Without MAXERRORS or ERRORFILE a single rejected row fails the whole load, where SQL
            // Server allows 10 errors by default.
            if (!maxErrorsOption.Success && errorFile == null)
            {
                Copy(copy, copyRows);
                return copyRows.Count;
            }

            //拒まれた行でトランザクションが中断しないよう、行ごとにセーブポイントを置く（トランザクションが無ければこの文だけのものを使う）
            int maxErrors = maxErrorsOption.Success ? int.Parse(maxErrorsOption.Groups["value"].Value) : 0;
            NpgsqlTransaction own = transaction == null ? connection.Inner.BeginTransaction() : null;
            NpgsqlTransaction current = own ?? transaction.Inner;
            List<string> refused = new List<string>();
            try
            {
                current.Save("bulk_insert");
                for (int i = 0; i < rows.Count; i++)
                {
                    current.Save("bulk_insert_row");
                    try
                    {
                        Copy(copy, new[] { copyRows[i] });
                        current.Release("bulk_insert_row");
                    }
                    catch (PostgresException e) when (e.SqlState.StartsWith("22") || e.SqlState.StartsWith("23"))
                    {
                        current.Rollback("bulk_insert_row");
                        refused.Add(rows[i]);
                        if (refused.Count > maxErrors)
                        {
                            current.Rollback("bulk_insert");
                            throw;
                        }
                    }
                }
                current.Release("bulk_insert");
                if (own != null)
                {
                    own.Commit();
                }
            }
            finally
            {
                if (errorFile != null && refused.Count > 0)
                {
                    // An existing file is overwritten, where SQL Server fails if the error file
                    // already exists, and no companion file describing the errors is written.
                    File.WriteAllText(errorFile, string.Join(rowTerminator, refused) + rowTerminator, encoding);
                }
                if (own != null)
                {
                    own.Dispose();
                }
            }
            return rows.Count - refused.Count;
        }

        /// <summary>
        /// COPY の行をテーブルへ読み込む
        /// </summary>
        private void Copy(string copy, IEnumerable<string> copyRows)
        {
            using (TextWriter writer = connection.Inner.BeginTextImport(copy))
            {
                foreach (string copyRow in copyRows)
                {
                    writer.Write(copyRow);
                    writer.Write("\n");
                }
            }
        }

        /// <summary>
        /// 区切り文字の \t, \n, \r, \0, \\ を文字にする
        /// </summary>
        private static string Unescape(string value)
        {
            return Regex.Replace(value, @"\\([tnr0\\])", m =>
            {
                switch (m.Groups[1].Value)
                {
                    case "t": return "\t";
                    case "n": return "\n";
                    case "r": return "\r";
                    case "0": return "\0";
                    default: return "\\";
                }
            });
        }

        /// <summary>
        /// [name] の角括弧を外す
        /// </summary>
        private static string Unbracket(string name)
        {
            return name.StartsWith("[") ? name.Substring(1, name.Length - 2).Replace("]]", "]") : name;
        }

        /// <summary>
        /// SQL Server の名前（大文字小文字を区別しない）を PostgreSQL の引用符付きの名前にする
        /// </summary>
        private static string Quote(string name)
        {
            return "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
        }
    }
}
