// Stand-in for SQL Server, the database this service was written for: EF6's own SQL Server
// provider writes the T-SQL of each command tree, the text is rewritten for SQLite and run
// through Mono.Data.Sqlite on the database file of the QMagicEntities connection string.
using Mono.Data.Sqlite;
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.SqlServer;
using System.Text.RegularExpressions;

namespace Dorrabex.QMagic.WebApi.Stubs
{
    public sealed class SqliteStandInServices : DbProviderServices
    {
        public static readonly SqliteStandInServices Instance = new SqliteStandInServices();

        private SqliteStandInServices()
        {
            DbInterception.Add(new TimeColumnInterceptor());
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // This stub returns a fixed token without opening the connection, whereas EF6's
            // SqlProviderServices reads the server version from the connection to choose it.
            return "2012";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand sqlCommand = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            var command = new SqliteCommand(ToSqlite(sqlCommand.CommandText));
            foreach (DbParameter parameter in sqlCommand.Parameters)
            {
                // TimeSpan parameters are sent as text such as 09:30:00.0000000, whereas SQL
                // Server receives them as time values.
                object value = parameter.Value is TimeSpan ? ((TimeSpan)parameter.Value).ToString(@"hh\:mm\:ss\.fffffff") : parameter.Value;
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName.TrimStart('@'), value));
            }
            return new Definition(command);
        }

        public static string ToSqlite(string sql)
        {
            sql = sql.Replace("[dbo].", "").Replace("INSERT [", "INSERT INTO [").Replace("DELETE [", "DELETE FROM [");
            sql = Regex.Replace(sql, @"(VALUES \((?>[^()]+|\((?<d>)|\)(?<-d>))*\))\s*SELECT", "$1;\nSELECT");
            sql = sql.Replace("@@ROWCOUNT", "changes()").Replace("scope_identity()", "last_insert_rowid()").Replace("varchar(max)", "varchar");
            // SQLite's local datetime text has whole seconds only, whereas SQL Server's
            // SYSDATETIME returns datetime2 with fractions down to 100 ns.
            sql = Regex.Replace(sql, @"SysDateTime\(\)", "datetime('now','localtime')");
            sql = Regex.Replace(sql, @"\bN'", "'");
            var parts = new[] { "year", "%Y", "month", "%m", "day", "%d", "hour", "%H", "minute", "%M", "second", "%S" };
            for (int i = 0; i < parts.Length; i += 2)
            {
                sql = Regex.Replace(sql, @"DATEPART \(" + parts[i] + @", ((?>[^()]+|\((?<d>)|\)(?<-d>))*)\)", "CAST(strftime('" + parts[i + 1] + "', $1) AS INTEGER)");
            }
            sql = Regex.Replace(sql, @"OFFSET (\S+) ROWS FETCH NEXT (\S+) ROWS ONLY", "LIMIT $2 OFFSET $1");
            sql = Regex.Replace(sql, @"OFFSET (\S+) ROWS", "LIMIT -1 OFFSET $1");
            Match top;
            while ((top = Regex.Match(sql, @"SELECT TOP \((\S+?)\) ")).Success)
            {
                int depth = 0, end = top.Index + top.Length;
                for (; end < sql.Length && depth >= 0; end++)
                {
                    depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
                }
                if (depth < 0)
                {
                    end--;
                }
                sql = sql.Substring(0, top.Index) + "SELECT " + sql.Substring(top.Index + top.Length, end - top.Index - top.Length) + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
            }
            return sql;
        }

        private sealed class Definition : DbCommandDefinition
        {
            private readonly SqliteCommand prototype;

            public Definition(SqliteCommand prototype)
            {
                this.prototype = prototype;
            }

            public override DbCommand CreateCommand()
            {
                return (DbCommand)((ICloneable)prototype).Clone();
            }
        }
    }

    /// <summary>Gives a TimeSpan for SQLite columns declared as time, which Mono.Data.Sqlite reads as DateTime.</summary>
    public sealed class TimeColumnInterceptor : IDbCommandInterceptor
    {
        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            if (command is SqliteCommand && interceptionContext.Result != null)
            {
                interceptionContext.Result = new TimeReader(interceptionContext.Result);
            }
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }
        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }

        private sealed class TimeReader : DbDataReader
        {
            private readonly DbDataReader reader;

            public TimeReader(DbDataReader reader)
            {
                this.reader = reader;
            }

            private bool IsTime(int ordinal) => string.Equals(reader.GetDataTypeName(ordinal), "time", StringComparison.OrdinalIgnoreCase);

            public override object GetValue(int ordinal)
            {
                object value = reader.GetValue(ordinal);
                return IsTime(ordinal) && value is DateTime ? (object)((DateTime)value).TimeOfDay : value;
            }

            public override int GetValues(object[] values)
            {
                int count = Math.Min(values.Length, FieldCount);
                for (int i = 0; i < count; i++)
                {
                    values[i] = GetValue(i);
                }
                return count;
            }

            public override Type GetFieldType(int ordinal) => IsTime(ordinal) ? typeof(TimeSpan) : reader.GetFieldType(ordinal);
            public override object this[int ordinal] => GetValue(ordinal);
            public override object this[string name] => GetValue(GetOrdinal(name));
            public override int Depth => reader.Depth;
            public override int FieldCount => reader.FieldCount;
            public override bool HasRows => reader.HasRows;
            public override bool IsClosed => reader.IsClosed;
            public override int RecordsAffected => reader.RecordsAffected;
            public override bool GetBoolean(int ordinal) => reader.GetBoolean(ordinal);
            public override byte GetByte(int ordinal) => reader.GetByte(ordinal);
            public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
            public override char GetChar(int ordinal) => reader.GetChar(ordinal);
            public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
            public override string GetDataTypeName(int ordinal) => reader.GetDataTypeName(ordinal);
            public override DateTime GetDateTime(int ordinal) => reader.GetDateTime(ordinal);
            public override decimal GetDecimal(int ordinal) => reader.GetDecimal(ordinal);
            public override double GetDouble(int ordinal) => reader.GetDouble(ordinal);
            public override IEnumerator GetEnumerator() => ((IEnumerable)reader).GetEnumerator();
            public override float GetFloat(int ordinal) => reader.GetFloat(ordinal);
            public override Guid GetGuid(int ordinal) => reader.GetGuid(ordinal);
            public override short GetInt16(int ordinal) => reader.GetInt16(ordinal);
            public override int GetInt32(int ordinal) => reader.GetInt32(ordinal);
            public override long GetInt64(int ordinal) => reader.GetInt64(ordinal);
            public override string GetName(int ordinal) => reader.GetName(ordinal);
            public override int GetOrdinal(string name) => reader.GetOrdinal(name);
            public override string GetString(int ordinal) => reader.GetString(ordinal);
            public override bool IsDBNull(int ordinal) => reader.IsDBNull(ordinal);
            public override bool NextResult() => reader.NextResult();
            public override bool Read() => reader.Read();
            public override void Close() => reader.Close();
            public override DataTable GetSchemaTable() => reader.GetSchemaTable();
        }
    }
}
