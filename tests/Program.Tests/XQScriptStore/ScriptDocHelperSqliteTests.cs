/*
 * The script, folder and version helpers are loaded by the assembly-qualified names GlobalConfig
 * holds, and each test body runs through StoreConfig.Run. Every test uses a fresh app id, so its
 * store file is not shared with other tests. The tests check that the helpers and StorageSqlite
 * read and write the same file. A version 3 store is built by hand with old-encoded columns, and
 * it must be read and upgraded by whichever store opens it first. The last test checks that a
 * filter condition is stored encoded and read back in plain text.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.InteropServices;
using BrideVo.Common;
using BrideVo.Script;
using CalteTor;
using CalteTor.Schema;
using JDEncryptUtilWrap;
using XQScriptStore;
using Xunit;

namespace Program.Tests.XQScriptStore
{
    // The store helpers as GlobalConfig loads them, by the assembly-qualified names it holds.
    public class ScriptDocHelperSqliteTests
    {
        // The helpers work in the store's folder (XSFolder), the one StorageSqlite works in.
        private static T Load<T>(string assemblyQualifiedName) => GlobalConfig.CreateInstance<T>(assemblyQualifiedName);

        /// <summary>
        /// "A" plus eight hex digits from a new Guid keeps each test's store file apart, since the
        /// file path below is built from this id.
        /// </summary>
        private static string NewApp() => "A" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// StatusMask, Identify and the folder are filled in so the round trips can show these
        /// fields survive, not only XS.
        /// </summary>
        private static ScriptDoc NewSensor(string name)
        {
            return new ScriptDoc
            {
                ID = Guid.NewGuid().ToString(),
                Name = name,
                Scripttype = (int)ScriptType.Sensor,
                XS = "ret = close > open;",
                StatusMask = "1",
                Identify = "owner",
                Folder = new FolderDoc { Name = "alerts", ScriptType = ScriptType.Sensor }
            };
        }

        [Fact]
        public void ScriptFolderAndVersionAreStoredByTheHelpersGlobalConfigLoads() => StoreConfig.Run(ScriptFolderAndVersionAreStoredByTheHelpersGlobalConfigLoadsIn);

        private static void ScriptFolderAndVersionAreStoredByTheHelpersGlobalConfigLoadsIn()
        {
            string app = NewApp();
            var scripts = Load<IScriptDocHelper>(GlobalConfig.scriptStoreAssemblyQualifiedName);
            var folders = Load<IFolderDocHelper>(GlobalConfig.folderStoreAssemblyQualifiedName);
            var versions = Load<IVersionDocHelper>(GlobalConfig.versionStoreAssemblyQualifiedName);

            ScriptDoc sensor = NewSensor("Breakout");
            // Each write answers 1, the number of rows it affected.
            Assert.Equal(1, scripts.InsertScript(app, "U", "", sensor));
            ScriptDoc found = scripts.FindScriptDocByName(app, "U", "", "Breakout", sensor.Scripttype);
            Assert.Equal(sensor.ID, found.ID);
            Assert.Equal(sensor.XS, found.XS);
            Assert.Equal("owner", found.Identify);
            Assert.Equal("alerts", found.Folder.Name);

            sensor.XS = "ret = close < open;";
            Assert.Equal(1, scripts.UpdateScript(app, "U", "", sensor));
            Assert.Equal(sensor.XS, scripts.FindScriptDocByGUID(app, "U", "", sensor.ID, sensor.Scripttype).XS);
            // The store reads the same file.
            Assert.Equal(sensor.XS, new StorageSqlite().QueryScriptsAsync(new { AppId = app, UserId = "U", Type = sensor.Scripttype, Id = sensor.ID }).Result.Single().XS);

            Assert.Equal(1, folders.InsertFolder(app, "U", "", new FolderDoc { Name = "alerts", ScriptType = ScriptType.Sensor }));
            Assert.Equal(ScriptType.Sensor, folders.FindFolderDoc(app, "U", "", "alerts", ScriptType.Sensor).ScriptType);
            // The version is 6.1 even though no version was written here, so the helpers set it up
            // when they open the store.
            Assert.Equal("6.1", versions.FindVersionDoc(app, "U", "").Version);

            Assert.Equal(1, scripts.RemoveScriptByGUID(app, "U", "", sensor.ID, sensor.Scripttype));
            Assert.Null(scripts.FindScriptDocByGUID(app, "U", "", sensor.ID, sensor.Scripttype));
            // Assert.Throws wants the exact type Exception, so a lookup with the AutoTrade type
            // must throw a plain Exception rather than a subclass.
            Assert.Throws<Exception>(() => scripts.FindScriptDocByGUID(app, "U", "", sensor.ID, (int)ScriptType.AutoTrade));
        }

        [Fact]
        public void RemoveAllScriptEmptiesTheTablesAndKeepsThem() => StoreConfig.Run(RemoveAllScriptEmptiesTheTablesIn);

        private static void RemoveAllScriptEmptiesTheTablesIn()
        {
            string app = NewApp();
            var scripts = Load<IScriptDocHelper>(GlobalConfig.scriptStoreAssemblyQualifiedName);
            Assert.Equal(1, scripts.InsertScript(app, "U", "", NewSensor("First")));
            Assert.Equal(1, Load<IFolderDocHelper>(GlobalConfig.folderStoreAssemblyQualifiedName).InsertFolder(app, "U", "", new FolderDoc { Name = "alerts", ScriptType = ScriptType.Sensor }));

            // After one script insert and one folder insert the count is 2, so RemoveAllScript
            // counts folder rows too; the insert that follows proves the tables are still there.
            Assert.Equal(2, scripts.RemoveAllScript(app, "U", ""));
            ScriptDoc next = NewSensor("Next");
            Assert.Equal(1, scripts.InsertScript(app, "U", "", next));
            Assert.Equal(next.ID, scripts.FindScriptDocByName(app, "U", "", "Next", next.Scripttype).ID);
        }

        private static string OldEncoding(string text)
        {
            // The native call hands back a buffer, which is read as an ANSI string and freed in
            // the finally block, even when the read fails.
            IntPtr ptr = IntPtr.Zero;
            Assert.True(JDEncryptUtil.EncryptMessage(text, ref ptr));
            try { return Marshal.PtrToStringAnsi(ptr); }
            finally { JDEncryptUtil.FreeBuffer(ptr); }
        }

        /// <summary>A version 3 store as SchemaVersion3 describes it, holding the sensor in the old encoding.</summary>
        private static string VersionThreeStore(ScriptDoc sensor)
        {
            string app = NewApp();
            // XSFolder is joined by plain concatenation, so this path depends on XSFolder ending
            // with a separator.
            string file = GlobalConfig.XSFolder + System.IO.Path.Combine("Data", app, "U", app + "_U_script.sqlite");
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            // Only these columns are stored encoded; ID and Name are bound as plain text, and
            // Folder is the literal 'alerts'.
            var encoded = new Dictionary<string, string>
            {
                ["StatusMask"] = sensor.StatusMask, ["XS"] = sensor.XS, ["ParamList"] = sensor.ParamList.ToString(),
                ["PlotList"] = sensor.PlotList.ToString(), ["Extra"] = sensor.Extra.ToString(), ["Identify"] = sensor.Identify,
            };
            // A single command creates the version 3 schema, writes the version row '3' and
            // inserts the sensor.
            using (var conn = new SQLiteConnection("DATA SOURCE=" + file))
            using (var cmd = new SQLiteCommand(StatementBuilder.Build(SchemaExtensions.SelectSchema("3")) + "insert into Version values ('3');" +
                "insert into Sensor (ID, Name, Folder, " + string.Join(",", encoded.Keys) + ") values (@ID, @Name, 'alerts', " + string.Join(",", encoded.Keys.Select(c => "@" + c)) + ");", conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@ID", sensor.ID);
                cmd.Parameters.AddWithValue("@Name", sensor.Name);
                foreach (var column in encoded)
                    cmd.Parameters.AddWithValue("@" + column.Key, OldEncoding(column.Value));
                cmd.ExecuteNonQuery();
            }
            return app;
        }

        [Fact]
        public void VersionThreeStoreIsReencodedAndMigratedByEitherStore() => StoreConfig.Run(VersionThreeStoreIsReencodedAndMigratedByEitherStoreIn);

        private static void VersionThreeStoreIsReencodedAndMigratedByEitherStoreIn()
        {
            ScriptDoc sensor = NewSensor("Legacy");
            // Opened by the helpers first: read back, and the store's next insert fits the layout.
            string app = VersionThreeStore(sensor);
            ScriptDoc found = Load<IScriptDocHelper>(GlobalConfig.scriptStoreAssemblyQualifiedName).FindScriptDocByGUID(app, "U", "", sensor.ID, sensor.Scripttype);
            Assert.Equal("ret = close > open;", found.XS);
            Assert.Equal("owner", found.Identify);
            ScriptDoc next = NewSensor("Next");
            next.AppID = app;
            next.UserID = "U";
            // This insert succeeds only if opening the store through the helper changed the layout
            // to the one StorageSqlite writes.
            new StorageSqlite().InsertScriptsAsync(next).Wait();

            // Opened by the store first.
            app = VersionThreeStore(sensor);
            ScriptDoc read = new StorageSqlite().QueryScriptsAsync(new { AppId = app, UserId = "U", Type = sensor.Scripttype, Id = sensor.ID }).Result.Single();
            Assert.Equal("ret = close > open;", read.XS);
            Assert.Equal("owner", read.Identify);
            // Opening through StorageSqlite first also records version 6.1, just as the helpers
            // do.
            Assert.Equal("6.1", Load<IVersionDocHelper>(GlobalConfig.versionStoreAssemblyQualifiedName).FindVersionDoc(app, "U", "").Version);
        }

        [Fact]
        public void FilterConditionIsStoredEncryptedAndReadBack() => StoreConfig.Run(FilterConditionIsStoredEncryptedAndReadBackIn);

        private static void FilterConditionIsStoredEncryptedAndReadBackIn()
        {
            var helper = new FilterConditionHelperSqlite { DbFile = StoreConfig.NewWorkingDirectory() + "System_Condition.sqlite" };
            helper.Open();
            using (var conn = new SQLiteConnection("DATA SOURCE=" + helper.DbFile))
            {
                conn.Open();
                // The tables are created here before the insert: the condition table keyed by ID,
                // and the index table with no key.
                SQLiteHelper.CreateTable<FilterCondition>(conn, FilterCondition.TableName_TW, "ID");
                SQLiteHelper.CreateTable<FilterConditionIndex>(conn, FilterConditionIndex.TableName_TW, "");
            }
            var condition = new FilterCondition { ID = "fc-1", Name = "Volume surge", ParamList = "<Args><Arg Name=\"N\" /></Args>", FreqField = "Volume,D,W", Extra = "<Extra />" };
            helper.InsertFilterCondition(condition, FilterCondition.TableName_TW, FilterConditionIndex.TableName_TW);

            FilterCondition read = helper.FindAllFilterCondition_TW().Single();
            Assert.Equal(condition.ParamList, read.ParamList);
            Assert.Equal(condition.Extra, read.Extra);
            // The caller's object still holds the plain ParamList after the insert, so the
            // encoding is done on a copy.
            Assert.Equal("<Args><Arg Name=\"N\" /></Args>", condition.ParamList);
            using (var conn = new SQLiteConnection("DATA SOURCE=" + helper.DbFile))
            {
                conn.Open();
                // The raw column differs from the plain text, which shows it is stored encoded
                // while FindAllFilterCondition_TW decodes it.
                using (var cmd = new SQLiteCommand("select ParamList from Condition_TW", conn))
                    Assert.NotEqual(condition.ParamList, cmd.ExecuteScalar());
                using (var cmd = new SQLiteCommand("select count(*) from ConditionIndex_TW where ID='fc-1'", conn))
                    Assert.Equal(2L, cmd.ExecuteScalar());
            }
            helper.Close();
        }
    }
}
