using System;
using System.IO;
using SQLDBLib.DB;
using SQLDBLib.Script;
using Xunit;

namespace Program.Tests.SQLDBLib
{
    public class SQLiteDBHelperTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a database file of its own.
        /// </summary>
        private readonly string _db = Path.Combine(Path.GetTempPath(), "sqldblib_" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            // Collecting and finalizing first lets connection objects that are no longer reachable
            // let go of the file before it is deleted.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // A file that is still locked is left behind rather than failing the test.
            try { File.Delete(_db); } catch (IOException) { }
        }

        [Fact]
        public void PositionalParametersBindInOrderAcrossAllExecuteKinds()
        {
            SQLiteDBHelper.ExecuteNonQuery(_db, "CREATE TABLE t (id INTEGER, name TEXT)");
            // ExecuteNonQuery returns the count of affected rows, 1 per insert; the '?' values
            // bind in argument order.
            Assert.Equal(1, SQLiteDBHelper.ExecuteNonQuery(_db, "INSERT INTO t VALUES (?, ?)", 1, "one"));
            Assert.Equal(1, SQLiteDBHelper.ExecuteNonQuery(_db, "INSERT INTO t VALUES (?, ?)", 2, "two"));

            Assert.Equal("two", SQLiteDBHelper.ExecuteScalar(_db, "SELECT name FROM t WHERE id = ?", 2));

            var ds = SQLiteDBHelper.ExecuteDataSet(_db, "SELECT id, name FROM t WHERE id >= ? ORDER BY id", 1);
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            Assert.Equal("one", ds.Tables[0].Rows[0]["name"]);

            // Two positional values: id 1 matches "one", and name "two" matches the second row.
            using (var reader = SQLiteDBHelper.ExecuteReader(_db, "SELECT name FROM t WHERE id = ? OR name = ? ORDER BY id", 1, "two"))
            {
                Assert.True(reader.Read());
                Assert.Equal("one", reader.GetString(0));
                Assert.True(reader.Read());
                Assert.Equal("two", reader.GetString(0));
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void FailureIsWrappedWithDatabaseAndCommand()
        {
            // The missing table's error comes wrapped, carrying the database path and the command
            // text unchanged.
            var ex = Assert.Throws<SQLiteDBException>(() => SQLiteDBHelper.ExecuteScalar(_db, "SELECT * FROM missing WHERE id = ?", 7));
            Assert.Equal(_db, ex.DBName);
            Assert.Equal("SELECT * FROM missing WHERE id = ?", ex.Command);
            // An empty database name raises ArgumentNullException, not the wrapped exception.
            Assert.Throws<ArgumentNullException>(() => SQLiteDBHelper.ExecuteNonQuery("", "SELECT 1"));
        }

        [Fact]
        public void ScriptParserDropsCommentsAndSplitsStatements()
        {
            // Worked example: comment lines go, each ';' ends a statement and is dropped, and
            // leading spaces are trimmed, so "  INSERT" becomes "INSERT".
            string script = "-- schema\nCREATE TABLE a (x INT);\n\n  INSERT INTO a\n VALUES (1);\n-- done\n";
            string[] statements = ScriptParser.Parse(script);
            Assert.Equal(2, statements.Length);
            Assert.Equal("CREATE TABLE a (x INT)", statements[0]);
            // The INSERT keeps its inner line break, so only its start and its VALUES part are
            // checked.
            Assert.StartsWith("INSERT INTO a", statements[1]);
            Assert.Contains("VALUES (1)", statements[1]);
            // A script holding only a comment yields no statements, not one empty statement.
            Assert.Empty(ScriptParser.Parse("-- nothing\n"));
        }
    }
}
