/*
 * Exercises the script store against real SQLite files. Each body gets a fresh working folder from
 * StoreConfig.NewWorkingDirectory, so no test sees another's database. Writes and reads go through
 * StorageSqlite or StorageScriptLog. DbFile and Scalar then open the file directly to check what
 * the store actually wrote. Most bodies wrap their awaits in
 * Task.Run(...).GetAwaiter().GetResult(), so a failed assertion escapes as its own exception
 * rather than an AggregateException.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrideVo.Script;
using CalteTor;
using CalteTor.Schema;
using Xunit;

namespace Program.Tests.XQScriptStore
{
    // The store as the compiler (030) and the compile program (033) use it: CalteTor.StorageSqlite.
    public class StorageSqliteTests
    {
        /// <summary>
        /// Builds a complete Function script for app "A" and user "U" with a folder attached. Each
        /// call draws a new GUID, so two scripts never share an ID. Tests compare against the
        /// values set here, such as the "tools" folder name.
        /// </summary>
        private static ScriptDoc NewScript(string name, string xs)
        {
            return new ScriptDoc
            {
                ID = Guid.NewGuid().ToString(),
                Name = name,
                AppID = "A",
                UserID = "U",
                Scripttype = (int)ScriptType.Function,
                XS = xs,
                CompileStatus = CompileStatus.OK,
                CompileMsg = "compiled",
                Folder = new FolderDoc { Name = "tools", ScriptType = ScriptType.Function }
            };
        }

        /// <summary>
        /// Where the store is expected to keep this user's database. The path is joined by plain
        /// concatenation, so the working folder must end in a separator: "/tmp/w/" gives
        /// "/tmp/w/Data\A\U\A_U_script.sqlite".
        /// </summary>
        private static string DbFile(string workingDirectory) => workingDirectory + "Data\\A\\U\\A_U_script.sqlite";

        /// <summary>
        /// Reads one value straight from the file over its own connection, bypassing the store, so
        /// a test can see the stored form of a column. ExecuteScalar returns the first column of
        /// the first row as SQLite types it, for instance a long for count(*).
        /// </summary>
        private static object Scalar(string file, string sql)
        {
            using (var conn = new SQLiteConnection("DATA SOURCE=" + file))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(sql, conn))
                    return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The body is a separate named static method because StoreConfig.Run finds it by declaring
        /// type and method name and invokes it in the domain that holds the store's config.
        /// </summary>
        [Fact]
        public void ScriptIsInsertedFoundUpdatedAndRemoved() => StoreConfig.Run(ScriptIsInsertedFoundUpdatedAndRemovedIn);

        private static void ScriptIsInsertedFoundUpdatedAndRemovedIn() => Task.Run(async () =>
        {
            string dir = StoreConfig.NewWorkingDirectory();
            var storage = new StorageSqlite { WorkingDirectory = dir };
            ScriptDoc script = NewScript("Average3", "value1 = average(close, 3);");
            await storage.InsertScriptsAsync(script);

            // The name filter is lowercase while the script was saved as "Average3", so the test
            // expects the name match to ignore case. It also expects the folder to come back
            // attached to the script.
            ScriptDoc found = (await storage.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype, Name = "average3" })).Single();
            Assert.Equal(script.ID, found.ID);
            Assert.Equal("value1 = average(close, 3);", found.XS);
            Assert.Equal("tools", found.Folder.Name);
            // The script text is an encrypted column: the file does not hold it as written.
            string stored = (string)Scalar(DbFile(dir), "select XS from Function");
            // The working folder is fresh, so its Function table holds this one row. Differing
            // from the inserted text is enough to show the column is not stored as written.
            Assert.NotEqual(script.XS, stored);

            // An update carries the key fields plus only the columns to set. Here just XS changes,
            // and the query after it must read the new text back in plain form.
            await storage.UpdateScriptsAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype, Id = script.ID, XS = "value1 = close;" });
            found = (await storage.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype, Id = script.ID })).Single();
            Assert.Equal("value1 = close;", found.XS);

            // After the delete, the same Id filter returns an empty result instead of throwing.
            await storage.DeleteScriptsAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype, Id = script.ID });
            Assert.Empty(await storage.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype, Id = script.ID }));
        }).GetAwaiter().GetResult();

        [Fact]
        public void NullValueOfAnEncryptedColumnIsStoredAsNull() => StoreConfig.Run(NullValueOfAnEncryptedColumnIn);

        private static void NullValueOfAnEncryptedColumnIn() => Task.Run(async () =>
        {
            var storage = new StorageSqlite { WorkingDirectory = StoreConfig.NewWorkingDirectory() };
            int type = (int)ScriptType.Function;
            // Inserts from an anonymous object instead of a ScriptDoc, with Folder as a plain
            // name. The (string) cast gives StatusMask a type, so it can be declared null.
            await storage.InsertScriptsAsync(new { AppId = "A", UserId = "U", Type = type, Id = "n-1", Name = "NoMask", Folder = "tools", XS = "value1 = close;", StatusMask = (string)null });
            ScriptDoc found = (await storage.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = type, Id = "n-1" })).Single();
            Assert.Equal("value1 = close;", found.XS);
            // A null in an encrypted column must read back as null.
            Assert.Null(found.StatusMask);

            // Setting XS to null through an update must likewise leave null, as the next read
            // checks.
            await storage.UpdateScriptsAsync(new { AppId = "A", UserId = "U", Type = type, Id = "n-1", XS = (string)null });
            Assert.Null((await storage.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = type, Id = "n-1" })).Single().XS);
        }).GetAwaiter().GetResult();

        [Fact]
        public void FolderIsAddedRenamedAndRemoved() => StoreConfig.Run(FolderIsAddedRenamedAndRemovedIn);

        private static void FolderIsAddedRenamedAndRemovedIn() => Task.Run(async () =>
        {
            var storage = new StorageSqlite { WorkingDirectory = StoreConfig.NewWorkingDirectory() };
            int type = (int)ScriptType.Indicator;
            // Folders are kept per script type. In this fresh store the Indicator list holds only
            // "trend" after the insert.
            await storage.InsertScriptFoldersAsync(new { AppId = "A", UserId = "U", Folder = "trend", Type = type });
            Assert.Equal(new[] { "trend" }, (await storage.QueryScriptFoldersAsync(new { AppId = "A", UserId = "U", Type = type })).Select(f => f.Name));

            // A rename takes the current name in Folder and the new one in NewFolder.
            await storage.UpdateScriptFoldersAsync(new { AppId = "A", UserId = "U", Folder = "trend", NewFolder = "momentum", Type = type });
            // Querying by the new name must find exactly one folder, and its type must come back
            // as the enum for the int passed in.
            FolderDoc folder = (await storage.QueryScriptFoldersAsync(new { AppId = "A", UserId = "U", Folder = "momentum", Type = type })).Single();
            Assert.Equal(ScriptType.Indicator, folder.ScriptType);

            await storage.DeleteScriptFoldersAsync(new { AppId = "A", UserId = "U", Folder = "momentum", Type = type });
            // After the delete, the type's folder list is empty.
            Assert.Empty(await storage.QueryScriptFoldersAsync(new { AppId = "A", UserId = "U", Type = type }));
        }).GetAwaiter().GetResult();

        [Fact]
        public void CompileInfoIsReadBackWithoutTheScript() => StoreConfig.Run(CompileInfoIsReadBackWithoutTheScriptIn);

        private static void CompileInfoIsReadBackWithoutTheScriptIn() => Task.Run(async () =>
        {
            var storage = new StorageSqlite { WorkingDirectory = StoreConfig.NewWorkingDirectory() };
            ScriptDoc script = NewScript("Cross", "value1 = close cross over average(close, 5);");
            await storage.InsertScriptsAsync(script);
            // Marks the stored script as failed to parse, passing CompileStatus as an int together
            // with its message.
            await storage.UpdateScriptsAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype, Id = script.ID, CompileStatus = (int)CompileStatus.ParseError, CompileMsg = "line 1: syntax" });

            // The compile-info query is filtered like a script query. Its status comes back as an
            // int, so it is compared against the cast enum.
            ScriptCompileInfo info = (await storage.QueryScriptCompileInfosAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype, Id = script.ID })).Single();
            Assert.Equal(script.ID, info.ScriptID);
            Assert.Equal(ScriptType.Function, info.ScriptType);
            Assert.Equal((int)CompileStatus.ParseError, info.CompileStatus);
            Assert.Equal("line 1: syntax", info.CompileMsg);
        }).GetAwaiter().GetResult();

        [Fact]
        public void VersionThreeDatabaseIsMigratedToTheCurrentSchemaOnOpen() => StoreConfig.Run(VersionThreeDatabaseIsMigratedToTheCurrentSchemaOnOpenIn);

        private static void VersionThreeDatabaseIsMigratedToTheCurrentSchemaOnOpenIn() => Task.Run(async () =>
        {
            string dir = StoreConfig.NewWorkingDirectory();
            string file = DbFile(dir);
            // SQLite creates the database file but not its folder, so the folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var conn = new SQLiteConnection("DATA SOURCE=" + file))
            {
                conn.Open();
                // Lays down the version 3 schema and a Version row of "3", then one Function row
                // that fills only a few columns. All of it runs in one command, before the store
                // ever touches the file.
                string sql = StatementBuilder.Build("3".SelectSchema())
                    + "insert into Version values ('3');"
                    + "insert into Function (ID, Name, Folder, CompileStatus, CompileMsg) values ('f-1', 'OldFunc', 'legacy', 1, 'ok');";
                using (var cmd = new SQLiteCommand(sql, conn))
                    cmd.ExecuteNonQuery();
            }

            // Opening the store on this older file is what must trigger the migration. The first
            // query already has to see the old row through the current model.
            var storage = new StorageSqlite { WorkingDirectory = dir };
            ScriptDoc found = (await storage.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = (int)ScriptType.Function, Id = "f-1" })).Single();
            Assert.Equal("OldFunc", found.Name);
            Assert.Equal("legacy", found.Folder.Name);
            // The raw status 1 written above must read back as CompileStatus.OK.
            Assert.Equal(CompileStatus.OK, found.CompileStatus);

            // The Version row must now hold the SqliteVersion value that StoreConfig writes into
            // the domain's config, "6.1".
            Assert.Equal("6.1", Scalar(file, "select version from Version"));
            // A column added by the migration, such as DueDate, stays null on old rows. The count
            // comes back from SQLite as a long, hence 0L.
            Assert.Equal(0L, Scalar(file, "select count(*) from Function where DueDate is not null"));
        }).GetAwaiter().GetResult();

        [Fact]
        public void CompiledScriptIsKeptInTheDailyLog() => StoreConfig.Run(CompiledScriptIsKeptInTheDailyLogIn);

        private static void CompiledScriptIsKeptInTheDailyLogIn() => Task.Run(async () =>
        {
            ScriptDoc script = NewScript("Logged", "value1 = high - low;");
            // StorageScriptLog takes no working folder and writes under the log root shared by all
            // tests. A unique app ID keeps this run's log apart, which lets Single() hold on the
            // read below.
            script.AppID = "L" + Guid.NewGuid().ToString("N");
            await new StorageScriptLog().InsertScriptsAsync(script);

            ScriptDoc logged = (await new StorageScriptLog().QueryScriptsAsync(new { AppId = script.AppID, UserId = "U", Type = script.Scripttype, Id = script.ID })).Single();
            Assert.Equal("value1 = high - low;", logged.XS);
            // The log is split by day, using DateTime.Now in yyyyMMdd form.
            string day = DateTime.Now.ToString("yyyyMMdd");
            // The file sits under StoreConfig.Root plus "log/" (the LogDir setting), then app,
            // user and day folders. Its name is built from all three.
            Assert.True(File.Exists($"{StoreConfig.Root}log/{script.AppID}\\U\\{day}\\{script.AppID}_U_{day}_scriptlog.sqlite"));
        }).GetAwaiter().GetResult();

        [Fact]
        public void DryRunOnAUserWithoutAStoreLeavesAStoreLaterRunsOpen() => StoreConfig.Run(DryRunOnAUserWithoutAStoreIn);

        private static void DryRunOnAUserWithoutAStoreIn() => Task.Run(async () =>
        {
            string dir = StoreConfig.NewWorkingDirectory();
            // A dry-run store on a user who has no database yet answers with an empty list.
            Assert.Empty(await new StorageSqlite { WorkingDirectory = dir, DryRun = true }.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = (int)ScriptType.Function }));

            // A normal store on the same folder must then open whatever the dry run left and
            // accept an insert.
            var storage = new StorageSqlite { WorkingDirectory = dir };
            ScriptDoc script = NewScript("Later", "value1 = close;");
            await storage.InsertScriptsAsync(script);
            Assert.Equal(script.ID, (await storage.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype })).Single().ID);
        }).GetAwaiter().GetResult();

        [Fact]
        public void FailedRequestsChangeNothingAndMissingFilesAreReported() => StoreConfig.Run(FailedRequestsChangeNothingAndMissingFilesAreReportedIn);

        /// <summary>
        /// This body blocks with Wait and Result instead of awaiting. Task failures therefore
        /// arrive wrapped in AggregateException, and the checks unwrap InnerException.
        /// </summary>
        private static void FailedRequestsChangeNothingAndMissingFilesAreReportedIn()
        {
            string dir = StoreConfig.NewWorkingDirectory();
            var storage = new StorageSqlite { WorkingDirectory = dir };
            ScriptDoc script = NewScript("Kept", "value1 = open;");
            // Waiting ensures the row exists before the failing update runs.
            storage.InsertScriptsAsync(script).Wait();

            // An update naming a missing script ID rolls back the whole batch, the good one too.
            Task update = storage.UpdateScriptsAsync(new object[]
            {
                new { AppId = "A", UserId = "U", Type = script.Scripttype, Id = script.ID, XS = "value1 = close;" },
                new { AppId = "A", UserId = "U", Type = script.Scripttype, Id = "no-such-id", XS = "value1 = low;" }
            });
            Assert.IsType<InvalidOperationException>(Assert.Throws<AggregateException>(() => update.Wait()).InnerException);
            // The good row still holds its original text, so the first update of the batch was
            // undone as well.
            Assert.Equal("value1 = open;", storage.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype, Id = script.ID }).Result.Single().XS);

            // Read-only, a database file that does not exist is not created.
            var readOnly = new StorageSqlite { WorkingDirectory = StoreConfig.NewWorkingDirectory(), ReadOnly = true };
            // The query hands back a task that fails later, so the error is read from its
            // AggregateException.
            Task<System.Collections.Generic.IEnumerable<ScriptDoc>> query = readOnly.QueryScriptsAsync(new { AppId = "A", UserId = "U", Type = script.Scripttype });
            Assert.IsType<FileNotFoundException>(Assert.Throws<AggregateException>(() => query.Wait()).InnerException);
            // Assert.Throws matches the exact type. This passes only if the insert throws
            // InvalidOperationException itself, before any task is returned; a faulted task would
            // surface from Wait as AggregateException.
            Assert.Throws<InvalidOperationException>(() => readOnly.InsertScriptsAsync(script).Wait());

            // The daily log takes no folder name that would leave the log folder.
            Task log = new StorageScriptLog().InsertScriptsAsync(new { AppId = "..", UserId = "U", Type = script.Scripttype, Id = script.ID });
            // An AppId of ".." is refused inside the task with ArgumentException.
            Assert.IsType<ArgumentException>(Assert.Throws<AggregateException>(() => log.Wait()).InnerException);
        }
    }
}
