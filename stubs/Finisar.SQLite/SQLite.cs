// Stand-in for the old Finisar.SQLite provider, which no registry serves: the members that the code calls,
// each handing the work on to Mono's Mono.Data.Sqlite.
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace Finisar.SQLite
{
    public class SQLiteException : Exception
    {
        public SQLiteException(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class SQLiteConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        // Finisar's "New=True" asks for a new file; Mono's provider creates a missing file itself,
        // so that key and "Compress" are dropped from the string handed on.
        public SQLiteConnection(string connectionString)
        {
            var builder = new SqliteConnectionStringBuilder();
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0) continue;
                string key = part.Substring(0, eq).Trim();
                if (key.Equals("New", StringComparison.OrdinalIgnoreCase) || key.Equals("Compress", StringComparison.OrdinalIgnoreCase)) continue;
                builder[key] = part.Substring(eq + 1).Trim();
            }
            Inner = new SqliteConnection(builder.ConnectionString);
        }

        public ConnectionState State => Inner.State;

        public void Open() => SQLiteCommand.Wrap(() => { Inner.Open(); return 0; });

        public void Close() => Inner.Close();

        public SQLiteCommand CreateCommand() => new SQLiteCommand(Inner.CreateCommand());

        public SQLiteTransaction BeginTransaction() => new SQLiteTransaction(SQLiteCommand.Wrap(() => Inner.BeginTransaction()));

        public void Dispose() => Inner.Dispose();
    }

    public sealed class SQLiteTransaction : IDisposable
    {
        private readonly SqliteTransaction m_inner;

        internal SQLiteTransaction(SqliteTransaction inner) { m_inner = inner; }

        public void Commit() => SQLiteCommand.Wrap(() => { m_inner.Commit(); return 0; });

        public void Rollback() => SQLiteCommand.Wrap(() => { m_inner.Rollback(); return 0; });

        public void Dispose() => m_inner.Dispose();
    }

    public sealed class SQLiteCommand : IDisposable
    {
        private readonly SqliteCommand m_inner;

        internal SQLiteCommand(SqliteCommand inner) { m_inner = inner; }

        public string CommandText
        {
            get => m_inner.CommandText;
            set => m_inner.CommandText = value;
        }

        public int ExecuteNonQuery() => Wrap(() => m_inner.ExecuteNonQuery());

        public SQLiteDataReader ExecuteReader() => new SQLiteDataReader(Wrap(() => m_inner.ExecuteReader()));

        public void Dispose() => m_inner.Dispose();

        // Finisar reports every engine error as its own SQLiteException, which the callers catch.
        internal static T Wrap<T>(Func<T> call)
        {
            try { return call(); }
            catch (SqliteException e) { throw new SQLiteException(e.Message, e); }
        }
    }

    public sealed class SQLiteDataReader : IDisposable
    {
        private readonly SqliteDataReader m_inner;

        internal SQLiteDataReader(SqliteDataReader inner) { m_inner = inner; }

        public bool Read() => SQLiteCommand.Wrap(() => m_inner.Read());

        public object this[int index] => m_inner[index];

        public object this[string name] => m_inner[name];

        public void Close() => m_inner.Close();

        public void Dispose() => m_inner.Dispose();
    }
}
