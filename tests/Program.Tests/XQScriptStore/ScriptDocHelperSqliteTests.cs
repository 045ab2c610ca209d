using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.InteropServices;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Util;
using JDEncryptUtilWrap;
using XQScriptStore;
using Xunit;

namespace Program.Tests.XQScriptStore
{
    // The store helpers as GlobalConfig loads them, by the assembly-qualified names it holds.
    public class ScriptDocHelperSqliteTests
    {
        private static T Load<T>(string assemblyQualifiedName, string workingDirectory)
        {
            T helper = GlobalConfig.CreateInstance<T>(assemblyQualifiedName);
            helper.GetType().GetProperty("WorkingDirectory").SetValue(helper, workingDirectory);
            return helper;
        }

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
            string dir = StoreConfig.NewWorkingDirectory();
            var scripts = Load<IScriptDocHelper>(GlobalConfig.scriptStoreAssemblyQualifiedName, dir);
            var folders = Load<IFolderDocHelper>(GlobalConfig.folderStoreAssemblyQualifiedName, dir);
            var versions = Load<IVersionDocHelper>(GlobalConfig.versionStoreAssemblyQualifiedName, dir);

            ScriptDoc sensor = NewSensor("Breakout");
            Assert.Equal(1, scripts.InsertScript("A", "U", "", sensor));
            ScriptDoc found = scripts.FindScriptDocByName("A", "U", "", "Breakout", sensor.Scripttype);
            Assert.Equal(sensor.ID, found.ID);
            Assert.Equal(sensor.XS, found.XS);
            Assert.Equal("owner", found.Identify);
            Assert.Equal("alerts", found.Folder.Name);

            sensor.XS = "ret = close < open;";
            Assert.Equal(1, scripts.UpdateScript("A", "U", "", sensor));
            Assert.Equal(sensor.XS, scripts.FindScriptDocByGUID("A", "U", "", sensor.ID, sensor.Scripttype).XS);

            Assert.Equal(1, folders.InsertFolder("A", "U", "", new FolderDoc { Name = "alerts", ScriptType = ScriptType.Sensor }));
            Assert.Equal(ScriptType.Sensor, folders.FindFolderDoc("A", "U", "", "alerts", ScriptType.Sensor).ScriptType);
            Assert.Equal("6.1", versions.FindVersionDoc("A", "U", "").Version);

            Assert.Equal(1, scripts.RemoveScriptByGUID("A", "U", "", sensor.ID, sensor.Scripttype));
            Assert.Null(scripts.FindScriptDocByGUID("A", "U", "", sensor.ID, sensor.Scripttype));
            Assert.Throws<Exception>(() => scripts.FindScriptDocByGUID("A", "U", "", sensor.ID, (int)ScriptType.AutoTrade));
        }

        private static string OldEncoding(string text)
        {
            IntPtr ptr = IntPtr.Zero;
            Assert.True(JDEncryptUtil.EncryptMessage(text, ref ptr));
            try { return Marshal.PtrToStringAnsi(ptr); }
            finally { JDEncryptUtil.FreeBuffer(ptr); }
        }

        [Fact]
        public void VersionThreeScriptsInTheOldEncodingAreReencodedOnOpen() => StoreConfig.Run(VersionThreeScriptsInTheOldEncodingAreReencodedOnOpenIn);

        private static void VersionThreeScriptsInTheOldEncodingAreReencodedOnOpenIn()
        {
            string dir = StoreConfig.NewWorkingDirectory();
            var scripts = Load<IScriptDocHelper>(GlobalConfig.scriptStoreAssemblyQualifiedName, dir);
            ScriptDoc sensor = NewSensor("Legacy");
            scripts.InsertScript("A", "U", "", sensor);

            // Turn the file into a version 3 one: every encrypted column in the old encoding.
            string[] columns = { "StatusMask", "XS", "ParamList", "PlotList", "Extra", "Identify" };
            using (var conn = new SQLiteConnection("DATA SOURCE=" + dir + System.IO.Path.Combine("Data", "A", "U", "A_U_script.sqlite")))
            {
                conn.Open();
                var values = new Dictionary<string, string>();
                using (var read = new SQLiteCommand("select " + string.Join(",", columns) + " from Sensor", conn))
                using (var reader = read.ExecuteReader())
                {
                    reader.Read();
                    foreach (string column in columns)
                        values[column] = OldEncoding(Utils.Decrypt(reader.GetString(reader.GetOrdinal(column))));
                }
                using (var write = new SQLiteCommand("update Sensor set " + string.Join(",", columns.Select(c => c + "=@" + c)) + "; update Version set Version='3';", conn))
                {
                    foreach (string column in columns)
                        write.Parameters.AddWithValue("@" + column, values[column]);
                    write.ExecuteNonQuery();
                }
            }

            ScriptDoc found = scripts.FindScriptDocByGUID("A", "U", "", sensor.ID, sensor.Scripttype);
            Assert.Equal("ret = close > open;", found.XS);
            Assert.Equal("owner", found.Identify);
            Assert.Equal("6.1", Load<IVersionDocHelper>(GlobalConfig.versionStoreAssemblyQualifiedName, dir).FindVersionDoc("A", "U", "").Version);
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
                SQLiteHelper.CreateTable<FilterCondition>(conn, FilterCondition.TableName_TW, "ID");
                SQLiteHelper.CreateTable<FilterConditionIndex>(conn, FilterConditionIndex.TableName_TW, "");
            }
            var condition = new FilterCondition { ID = "fc-1", Name = "Volume surge", ParamList = "<Args><Arg Name=\"N\" /></Args>", FreqField = "Volume,D,W", Extra = "<Extra />" };
            helper.InsertFilterCondition(condition, FilterCondition.TableName_TW, FilterConditionIndex.TableName_TW);

            FilterCondition read = helper.FindAllFilterCondition_TW().Single();
            Assert.Equal(condition.ParamList, read.ParamList);
            Assert.Equal(condition.Extra, read.Extra);
            Assert.Equal("<Args><Arg Name=\"N\" /></Args>", condition.ParamList);
            using (var conn = new SQLiteConnection("DATA SOURCE=" + helper.DbFile))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("select ParamList from Condition_TW", conn))
                    Assert.NotEqual(condition.ParamList, cmd.ExecuteScalar());
                using (var cmd = new SQLiteCommand("select count(*) from ConditionIndex_TW where ID='fc-1'", conn))
                    Assert.Equal(2L, cmd.ExecuteScalar());
            }
            helper.Close();
        }
    }
}
