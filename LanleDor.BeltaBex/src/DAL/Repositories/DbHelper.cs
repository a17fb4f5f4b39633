using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using LanleDor.BeltaBex.Core.IO;
using LanleDor.BeltaBex.DAL;
using Mono.Data.Sqlite;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// Opens the BeltaBex database, beltabex.db in the program data folder. Each repository call
    /// opens its own connection, unless a command batch is active on the calling thread: then the
    /// calls share the batch's connection until <see cref="EndCommandBatch"/>.
    /// </summary>
    public static class DbHelper
    {
        [ThreadStatic]
        private static SqliteConnection batchConnection;

        public static void BeginCommandBatch()
        {
            if (batchConnection == null)
            {
                batchConnection = Connect();
            }
        }

        public static void EndCommandBatch()
        {
            if (batchConnection != null)
            {
                batchConnection.Dispose();
                batchConnection = null;
            }
        }

        /// <summary>
        /// A new open connection; foreign keys are enforced and a locked database is waited for.
        /// </summary>
        internal static SqliteConnection Connect()
        {
            var connection = new SqliteConnection("Data Source=" + Path.Combine(BeltaBexConfiguration.ProgramDataDirectory, "beltabex.db"));
            connection.Open();
            Execute(connection, "PRAGMA foreign_keys = ON; PRAGMA busy_timeout = 30000;");
            return connection;
        }

        internal static int Execute(SqliteConnection connection, string sql, params object[] values)
        {
            using (SqliteCommand command = CreateCommand(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        internal static object Scalar(SqliteConnection connection, string sql, params object[] values)
        {
            using (SqliteCommand command = CreateCommand(connection, sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs the work on the batch connection, or on a connection of its own.
        /// </summary>
        internal static T Run<T>(Func<SqliteConnection, T> work)
        {
            if (batchConnection != null)
            {
                return work(batchConnection);
            }
            using (SqliteConnection connection = Connect())
            {
                return work(connection);
            }
        }

        internal static int Execute(string sql, params object[] values)
        {
            return Run(c => Execute(c, sql, values));
        }

        internal static object Scalar(string sql, params object[] values)
        {
            return Run(c => Scalar(c, sql, values));
        }

        /// <summary>
        /// The rows of a query, each made by <paramref name="read"/>. Values are given as @p0, @p1...
        /// </summary>
        internal static List<T> Query<T>(string sql, Func<IDataRecord, T> read, params object[] values)
        {
            return Run(c =>
            {
                var rows = new List<T>();
                using (SqliteCommand command = CreateCommand(c, sql, values))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(read(reader));
                    }
                }
                return rows;
            });
        }

        /// <summary>
        /// Renames a row of a table of unique names; a name that is taken, or no row of the old name,
        /// raises a <see cref="RepositoryException"/> with a message for the user.
        /// </summary>
        internal static void Rename(string table, string column, string oldName, string newName, string description)
        {
            if ((long)Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + column + " = @p0", newName) > 0)
            {
                throw new RepositoryException(string.Format("An {0} named '{1}' already exists.", description, newName));
            }
            if (Execute("UPDATE " + table + " SET " + column + " = @p1 WHERE " + column + " = @p0", oldName, newName) == 0)
            {
                throw new RepositoryException(string.Format("There is no {0} named '{1}'.", description, oldName));
            }
        }

        private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, object[] values)
        {
            var command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }
    }
}
