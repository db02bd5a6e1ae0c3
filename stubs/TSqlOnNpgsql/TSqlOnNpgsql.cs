// Stand-in for SQL Server, which can't run here: an ADO.NET provider whose connection hands the
// work on to PostgreSQL through Npgsql, after rewriting the T-SQL that LINQ to SQL writes:
// [name] -> "name", N'..' -> '..', SELECT TOP (n) ... -> SELECT ... LIMIT n, and the stored
// procedure call EXEC @RETURN_VALUE = [s].[p] @A = @p0, ... -> SELECT * FROM "s"."p"(@p0, ...)
// for a reader, or SELECT "s"."p"(@p0, ...) whose value becomes @RETURN_VALUE. It reports the
// server version of SQL Server 2008, which LINQ to SQL asks for.
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace TSqlOnNpgsql
{
    public sealed class TSqlOnNpgsqlFactory : DbProviderFactory
    {
        public static readonly TSqlOnNpgsqlFactory Instance = new TSqlOnNpgsqlFactory();

        public override DbConnection CreateConnection()
        {
            return new TSqlConnection();
        }
    }

    public sealed class TSqlConnection : DbConnection
    {
        internal readonly NpgsqlConnection Inner = new NpgsqlConnection();

        public override string ConnectionString { get { return Inner.ConnectionString; } set { Inner.ConnectionString = value; } }
        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        /// <summary>
        /// Always reports this fixed SQL Server 2008 version in this stub, even before Open, unlike
        /// SqlClient's SqlConnection, which reports the version of the server it is connected to
        /// and throws while the connection is closed.
        /// </summary>
        public override string ServerVersion { get { return "10.00.0000"; } }
        public override ConnectionState State { get { return Inner.State; } }

        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Open() { Inner.Open(); }
        public override void Close() { Inner.Close(); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new TSqlTransaction(this, Inner.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new TSqlCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class TSqlTransaction : DbTransaction
    {
        private readonly TSqlConnection _connection;
        internal readonly NpgsqlTransaction Inner;

        internal TSqlTransaction(TSqlConnection connection, NpgsqlTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection { get { return _connection; } }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
        public override void Commit() { Inner.Commit(); }
        public override void Rollback() { Inner.Rollback(); }
    }

    public sealed class TSqlCommand : DbCommand
    {
        private static readonly Regex Exec = new Regex(@"^\s*EXEC\s+@RETURN_VALUE\s*=\s*(?<proc>\S+)(?<args>.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex ExecArgument = new Regex(@"@\w+\s*=\s*(?<value>@\w+)");
        private static readonly Regex Top = new Regex(@"^\s*SELECT\s+TOP\s*\((?<n>\d+)\)(?<rest>.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        private readonly NpgsqlCommand _inner = new NpgsqlCommand();
        private TSqlConnection _connection;
        private TSqlTransaction _transaction;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get { return _inner.CommandTimeout; } set { _inner.CommandTimeout = value; } }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return _inner.Parameters; } }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (TSqlConnection)value; _inner.Connection = _connection == null ? null : _connection.Inner; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return _transaction; }
            set { _transaction = (TSqlTransaction)value; _inner.Transaction = _transaction == null ? null : _transaction.Inner; }
        }

        public override void Cancel() { _inner.Cancel(); }
        /// <summary>
        /// Does nothing in this stub, unlike SqlClient's SqlCommand.Prepare, which creates a
        /// prepared version of the command on the server.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return _inner.CreateParameter(); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Run(true, () => _inner.ExecuteReader(behavior));
        }

        public override int ExecuteNonQuery()
        {
            return Run(false, () => _inner.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            return Run(false, () => _inner.ExecuteScalar());
        }

        /// <summary>
        /// Runs the translated command; a procedure call's @RETURN_VALUE parameter is taken out
        /// while it runs and then gets the function's value (0 for a function that returns rows).
        /// </summary>
        private T Run<T>(bool reader, Func<T> execute)
        {
            DbParameter returnValue = _inner.Parameters.Cast<DbParameter>().FirstOrDefault(p => p.Direction == ParameterDirection.ReturnValue);
            if (returnValue != null) _inner.Parameters.Remove(returnValue);
            try
            {
                Match exec = Exec.Match(CommandText);
                if (!exec.Success)
                {
                    _inner.CommandText = Translate(CommandText);
                    return execute();
                }

                string call = Translate(exec.Groups["proc"].Value) + "(" +
                    string.Join(", ", ExecArgument.Matches(exec.Groups["args"].Value).Cast<Match>().Select(m => m.Groups["value"].Value)) + ")";
                if (reader)
                {
                    _inner.CommandText = "SELECT * FROM " + call;
                    if (returnValue != null) returnValue.Value = 0;
                    return execute();
                }

                _inner.CommandText = "SELECT " + call;
                object value = _inner.ExecuteScalar();
                if (returnValue != null) returnValue.Value = value;
                return typeof(T) == typeof(int) ? (T)(object)(-1) : (T)value;
            }
            finally
            {
                if (returnValue != null) _inner.Parameters.Add(returnValue);
            }
        }

        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\[([^\]]+)\]", "\"$1\"");
            sql = Regex.Replace(sql, @"\bN'", "'");
            Match top = Top.Match(sql);
            return top.Success ? "SELECT" + top.Groups["rest"].Value + " LIMIT " + top.Groups["n"].Value : sql;
        }
    }
}
