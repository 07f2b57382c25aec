/*
 * Base Entity Framework context over a single SQLite file. The constructor builds and opens the
 * connection itself through GetConnection and passes it to DbContext, which takes ownership of it.
 * GetConnection runs the creation script only on a database whose sqlite_master is empty. Derived
 * contexts upgrade an existing file with the idempotent Add*IfAbsent helpers. Closing or disposing
 * the context is followed by a forced collection and a wait for finalizers.
 */
using System;
using System.Data.SQLite;
using System.Data.Entity;
using System.Data.Common;
using System.Resources;

namespace BraroLin.IxbeNiaOnline.Server.Model.DataAccess
{
    internal abstract class DataContextBase : DbContext
    {
        /// <summary>
        /// The second base argument, true, makes the context own the connection, so disposing the
        /// context disposes the connection too.
        /// </summary>
        protected DataContextBase(String filename, String createScript)
            : base(GetConnection(filename, createScript), true)
        {

        }

        /// <summary>
        /// Call OpenConnection again before using the raw-command helpers below. They run commands
        /// on Database.Connection directly and need it open.
        /// </summary>
        public void CloseConnection()
        {
            ((SQLiteConnection)this.Database.Connection).Close();
            // The connection is closed first, then pending SQLite objects are finalized.
            AfterCloseSqliteConnection();
        }

        public void OpenConnection()
        {
            ((SQLiteConnection)this.Database.Connection).Open();
        }

        protected override void Dispose(bool disposing)
        {
            // The base call disposes the owned connection before the forced collection runs.
            base.Dispose(disposing);
            AfterCloseSqliteConnection();
        }

        /// <summary>
        /// The SQL text is built from both names as they are, so they must be plain identifiers.
        /// </summary>
        protected Boolean ColumnExists(String tableName, String columnName)
        {
            // "limit 0" returns no rows, but SQLite still rejects the statement when the table or
            // column is unknown. For example, "select Foo from Items limit 0" fails if Items has
            // no Foo column.
            var query = String.Format("select {0} from {1} limit 0", columnName, tableName);

            try
            {
                this.Database.ExecuteSqlCommand(query);
                return true;
            }
            catch
            {
                // Any failure reads as "absent", including a missing table or a closed database.
                return false;
            }
        }

        /// <summary>
        /// If the column is absent, it is added with the given type through "alter table ... add".
        /// Nothing is done when it already exists.
        /// </summary>
        protected void AddColumnIfAbsent(String tableName, String columnName, String columnType)
        {
            if (!ColumnExists(tableName, columnName))
            {
                var query = String.Format("alter table {0} add {1} {2}", tableName, columnName, columnType);
                this.Database.ExecuteSqlCommand(query);
            }
        }

        protected Boolean TableExists(String tableName)
        {
            // The connection must already be open, because ExecuteScalar on a raw command does not
            // open it.
            using (var command = this.Database.Connection.CreateCommand())
            {
                command.CommandText = "select 1 from sqlite_master where type = 'table' and name = @TableName limit 1";
                command.Parameters.Add(new SQLiteParameter("@TableName", tableName));

                var result = command.ExecuteScalar();

                // ExecuteScalar returns null when no row matches. A name that differs only in
                // letter case does not match, because the comparison uses SQLite's default binary
                // collation.
                return result != null && result != DBNull.Value;
            }
        }

        /// <summary>
        /// The check is by name only. An existing table with a different shape is left unchanged
        /// and definition is not run.
        /// </summary>
        protected void AddTableIfAbsent(String tableName, String definition)
        {
            if (!TableExists(tableName))
                this.Database.ExecuteSqlCommand(definition);
        }

        protected Boolean IndexExists(String indexName)
        {
            using (var command = this.Database.Connection.CreateCommand())
            {
                command.CommandText = "select 1 from sqlite_master where type = 'index' and name = @IndexName limit 1";
                command.Parameters.Add(new SQLiteParameter("@IndexName", indexName));

                var result = command.ExecuteScalar();

                return result != null && result != DBNull.Value;
            }
        }

        /// <summary>
        /// definition is the full CREATE INDEX statement and runs only when no index with indexName
        /// is recorded in sqlite_master.
        /// </summary>
        protected void AddIndexIfAbsent(String indexName, String definition)
        {
            if (!IndexExists(indexName))
                this.Database.ExecuteSqlCommand(definition);
        }

        /// <summary>
        /// Returns the stored CREATE TABLE text, or null when no such table exists.
        /// </summary>
        protected String GetTableDefinition(String tableName)
        {
            using(var comamnd = this.Database.Connection.CreateCommand())
            {
                comamnd.CommandText = "select sql from sqlite_master where type = 'table' and name = @TableName";
                comamnd.Parameters.Add(new SQLiteParameter("@TableName", tableName));

                return comamnd.ExecuteScalar() as String;
            }
        }

        /// <summary>
        /// Forces a full collection and waits for finalizers, so SQLite objects that are still
        /// awaiting finalization are finalized before control returns.
        /// </summary>
        private static void AfterCloseSqliteConnection()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        



        private static String GetConnectionString(String filename)
        {
            // ForeignKeys=true turns on SQLite foreign-key enforcement for this connection.
            // BinaryGUID=false stores Guid values as text rather than as blobs.
            var builder = new SQLiteConnectionStringBuilder
                              {
                                  DataSource = filename,
                                  ForeignKeys = true,
                                  JournalMode = SQLiteJournalModeEnum.Default,
                                  BinaryGUID = false
                              };

            return builder.ConnectionString;
        }

        private static SQLiteConnection GetConnection(String filename, String createScript)
        {
            var conn = new SQLiteConnection();
            conn.ConnectionString = GetConnectionString(filename);
            // Opening a path that does not exist yet creates an empty database file there.
            conn.Open();

            try
            {
                var cmd = conn.CreateCommand();
                cmd.CommandText = "select 1 from sqlite_master limit 1";

                if (cmd.Connection.State != System.Data.ConnectionState.Open)
                    cmd.Connection.Open();

                Boolean isEmpty;
                using (var reader = cmd.ExecuteReader())
                {
                    // No row in sqlite_master means the database has no tables, indexes or views,
                    // so it is treated as new.
                    isEmpty = !reader.Read();
                }

                if (isEmpty)
                {
                    // The creation script runs inside one transaction. If it fails part way,
                    // nothing is committed and the catch below disposes the connection.
                    using (var transaction = (conn.BeginTransaction()))
                    {
                        var createSchemaCmd = conn.CreateCommand();
                        createSchemaCmd.CommandText = createScript;
                        createSchemaCmd.ExecuteNonQuery();
                        transaction.Commit();
                    }
                    Program.GetLogger(typeof(DataContextBase)).InfoFormat("Создана новая база данных {0}", filename);
                }
            }
            catch
            {
                // Cleanup errors are swallowed so that the rethrow reports the original failure.
                try
                {
                    conn.Dispose();
                    AfterCloseSqliteConnection();
                }
                catch
                { 
                }
                throw;
            }

            return conn;
        }
    }
}
