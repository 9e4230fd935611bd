// Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe), the embedded database engine of the ndSync and client
// storages. The engine is not here and is not rebuilt: connections, commands and errors keep what is set on them, and
// opening a connection fails with a SqlCeException, as it does where SQL Server Compact is not installed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() => new SqlCeConnection();
        public override DbCommand CreateCommand() => new SqlCeCommand();
    }

    public sealed class SqlCeConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;

        public SqlCeConnection() { }

        public SqlCeConnection(string connectionString) => ConnectionString = connectionString;

        public override string ConnectionString { get; set; }
        public override string Database => string.Empty;
        public override string DataSource => new DbConnectionStringBuilder { ConnectionString = ConnectionString ?? string.Empty }
            .TryGetValue("Data Source", out var dataSource) ? Convert.ToString(dataSource) : string.Empty;
        public override string ServerVersion => "4.0";
        public override ConnectionState State => state;

        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        /// <summary>
        /// Always throws a SqlCeException with native error 0, so State stays Closed; the real
        /// SqlCeConnection.Open opens the database file named by Data Source.
        /// </summary>
        public override void Open() =>
            throw new SqlCeException($"SQL Server Compact is not installed on this machine: cannot open '{DataSource}'.", 0);

        public override void Close() => state = ConnectionState.Closed;

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        public new SqlCeCommand CreateCommand() => new SqlCeCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => CreateCommand();

        /// <summary>
        /// Always throws here, since no connection ever opens; the real connection begins a
        /// SqlCeTransaction once it is open.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            throw new InvalidOperationException("The connection is not open.");
    }

    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

        public SqlCeCommand() { }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlCeConnection Connection { get; set; }

        protected override DbConnection DbConnection
        {
            get => Connection;
            set => Connection = (SqlCeConnection)value;
        }

        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// All three ways to execute always throw InvalidOperationException in this stub, whatever
        /// the connection; the real command runs its text against an open SqlCeConnection.
        /// </summary>
        public new SqlCeDataReader ExecuteReader() => throw NotOpen();
        public override object ExecuteScalar() => throw NotOpen();
        public override int ExecuteNonQuery() => throw NotOpen();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader();

        public override void Cancel() { }
        public override void Prepare() { }
        /// <summary>
        /// Throws NotSupportedException in this stub, so CreateParameter on a command fails; the
        /// real SqlCeCommand gives a new SqlCeParameter.
        /// </summary>
        protected override DbParameter CreateDbParameter() => throw new NotSupportedException();

        private static InvalidOperationException NotOpen() => new InvalidOperationException("The connection is not open.");
    }

    /// <summary>Rows of a query; the stand-in never makes one, since no connection opens.</summary>
    public abstract class SqlCeDataReader : DbDataReader { }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> items = new List<DbParameter>();

        public override int Count => items.Count;
        public override object SyncRoot => items;

        public override int Add(object value)
        {
            items.Add((DbParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values) Add(value);
        }

        public override void Clear() => items.Clear();
        public override bool Contains(object value) => items.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => items.GetEnumerator();
        public override int IndexOf(object value) => items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) => items.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => items[index];
        protected override DbParameter GetParameter(string parameterName) => items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = value;
    }

    [Serializable]
    public sealed class SqlCeException : DbException
    {
        public SqlCeException(string message, int nativeError) : base(message) =>
            Errors = new SqlCeErrorCollection(new SqlCeError(message, nativeError));

        public SqlCeErrorCollection Errors { get; }
        public int NativeError => Errors.Count > 0 ? Errors[0].NativeError : 0;
    }

    public sealed class SqlCeErrorCollection : ICollection
    {
        private readonly List<SqlCeError> errors;

        internal SqlCeErrorCollection(params SqlCeError[] errors) => this.errors = new List<SqlCeError>(errors);

        public SqlCeError this[int index] => errors[index];
        public int Count => errors.Count;
        public bool IsSynchronized => false;
        public object SyncRoot => errors;

        public void CopyTo(Array array, int index) => ((ICollection)errors).CopyTo(array, index);
        public IEnumerator GetEnumerator() => errors.GetEnumerator();
    }

    [Serializable]
    public sealed class SqlCeError
    {
        internal SqlCeError(string message, int nativeError)
        {
            Message = message;
            NativeError = nativeError;
        }

        public string Message { get; }
        public int NativeError { get; }
    }
}
