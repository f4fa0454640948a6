/*
 * Gives the rest of the program one-call access to the SQLite file store.db under DataDir. Every
 * helper opens its own connection through Open and disposes it before returning, so no connection
 * is shared between calls. Open also runs the embedded schema script the first time it sees a data
 * directory in this process. Arguments bind by position to @p0, @p1 and so on, and null is passed
 * as SQL NULL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;
using GalveVan.Config;

namespace GalveVan.Lib.Util
{
    /// <summary>
    /// 本地数据库（SQLite，位于 DataDir）。首次打开时按内置的 schema.sql 建表。
    /// 参数依次命名为 @p0、@p1……
    /// </summary>
    public static class Db
    {
        /// <summary>
        /// Directory whose schema script has already run in this process. The script runs against
        /// the existing database at every program start and again whenever DataDir changes, so it
        /// must tolerate tables that already exist.
        /// </summary>
        private static string readyDir;

        public static SqliteConnection Open()
        {
            string dir = ApplicationConfig.DataDir;
            // The directory is created on demand, so a fresh DataDir works on first use.
            Directory.CreateDirectory(dir);
            SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(dir, "store.db"));
            conn.Open();
            if (readyDir != dir)
            {
                using (StreamReader reader = new StreamReader(typeof(Db).Assembly.GetManifestResourceStream("GalveVan.schema.sql")))
                {
                    // The whole script goes through one command, so it may hold several
                    // statements.
                    Command(conn, reader.ReadToEnd(), new object[0]).ExecuteNonQuery();
                }
                readyDir = dir;
            }
            return conn;
        }

        private static SqliteCommand Command(SqliteConnection conn, string sql, object[] args)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
            {
                // Parameter i is named @p plus i, matching the placeholders callers write, and
                // null becomes DBNull.
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        public static int Exec(string sql, params object[] args)
        {
            using (SqliteConnection conn = Open())
            {
                // Returns the number of rows the statement changed.
                return Command(conn, sql, args).ExecuteNonQuery();
            }
        }

        /// <summary>插入一行并返回新的 rowid。</summary>
        public static int Insert(string sql, params object[] args)
        {
            using (SqliteConnection conn = Open())
            {
                Command(conn, sql, args).ExecuteNonQuery();
                // last_insert_rowid is per connection, so it has to run on the same connection as
                // the insert.
                return Convert.ToInt32(Command(conn, "SELECT last_insert_rowid()", new object[0]).ExecuteScalar());
            }
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (SqliteConnection conn = Open())
            {
                object value = Command(conn, sql, args).ExecuteScalar();
                // A SQL NULL and an empty result both come back as null.
                return value == DBNull.Value ? null : value;
            }
        }

        /// <summary>每行一个字典，键为列名。</summary>
        public static List<Dictionary<string, object>> Rows(string sql, params object[] args)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            using (SqliteConnection conn = Open())
            using (SqliteDataReader reader = Command(conn, sql, args).ExecuteReader())
            {
                while (reader.Read())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Column names are the keys, so if a query returns the same name twice,
                        // only the last column's value is kept.
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
