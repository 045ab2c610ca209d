/*
 * Tests the storage helpers: StrategyDataStorage keeping objects in a SQLite file by primary key,
 * StrategySettingStorage for key/value settings, XSSyncHelper.CheckSyncList against a host that
 * answers sync requests, and VersionInfoReader. xUnit makes a new instance for each test, so each
 * test gets its own temporary folder from the constructor, and Dispose removes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Utilities.Storage;
using Xunit;

namespace Program.Tests.BrideMexUtilities
{
    public class StorageTests : IDisposable
    {
        private readonly string _dir;

        public StorageTests()
        {
            // Reading Folder sets up the plain logger once per run, before any storage code here
            // can log.
            _ = PlainLog.Folder;
            // The GUID keeps this test's folder apart from those of other tests running at the
            // same time.
            _dir = Path.Combine(Path.GetTempPath(), "bridemex-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Lets finalizers of storage objects that are no longer referenced run before the
            // folder is deleted.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // If a file is still in use, the IOException is swallowed and the folder is left
            // behind, so the test does not fail.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        [Fact]
        public void DataStorageKeepsObjectsByPrimaryKeyInSqliteFile()
        {
            string file = Path.Combine(_dir, "tree.sqlite");
            var storage = new StrategyDataStorage<StrategyTreeItemSource>(file);
            Assert.True(storage.SaveRange(new[]
            {
                new StrategyTreeItemSource { ItemId = "a", ItemName = "策略A", ParentItemId = "root", ItemType = TreeViewItemType.Strategy },
                new StrategyTreeItemSource { ItemId = "b", ItemName = "Folder", ParentItemId = "root", ItemType = TreeViewItemType.Folder },
            }));
            // Saving the same key again replaces the row.
            Assert.True(storage.Save(new StrategyTreeItemSource { ItemId = "a", ItemName = "renamed", ParentItemId = "b", ItemType = TreeViewItemType.Strategy }));

            // A second instance on the same file shows that the rows were kept in the file, not in
            // the first object.
            var reopened = new StrategyDataStorage<StrategyTreeItemSource>(file);
            // Sorting by ItemId gives a fixed order for the index checks below, whatever order
            // Load returns.
            var all = reopened.Load().OrderBy(i => i.ItemId).ToList();
            Assert.Equal(new[] { "a", "b" }, all.Select(i => i.ItemId));
            Assert.Equal("renamed", all[0].ItemName);
            Assert.Equal("b", all[0].ParentItemId);
            Assert.Equal(TreeViewItemType.Folder, all[1].ItemType);

            // Given keys, Load returns only the matching rows: here just "b".
            Assert.Equal("Folder", reopened.Load(new[] { "b" }).Single().ItemName);
            Assert.True(reopened.DeleteRange(new[] { "a" }));
            Assert.Equal(new[] { "b" }, reopened.Load().Select(i => i.ItemId));
        }

        /// <summary>
        /// A row type with no primary key: saving it and loading everything still work.
        /// </summary>
        public class NoKeyRow
        {
            public string Name { get; set; }
        }

        [Fact]
        public void DataStorageWithoutPrimaryKeyAnswersKeyQueriesEmpty()
        {
            var storage = new StrategyDataStorage<NoKeyRow>(Path.Combine(_dir, "nokey.sqlite"));
            Assert.True(storage.Save(new NoKeyRow { Name = "x" }));
            Assert.Single(storage.Load());
            // "x" is a Name value and there is no key column to match it, so the key query comes
            // back empty.
            Assert.Empty(storage.Load(new[] { "x" }));
        }

        [Fact]
        public void SettingStorageRoundTripsKeysAndConfigValues()
        {
            string file = Path.Combine(_dir, "settings.sqlite");
            var settings = new StrategySettingStorage(file, "BrideMexSettings");
            Assert.True(settings.Save("Layout", "2"));
            Assert.True(settings.Save(new[] { new KeyValuePair<ConfigEnum, string>(ConfigEnum.TreeFontSize, "14") }));

            var again = new StrategySettingStorage(file, "BrideMexSettings");
            Assert.Equal("2", again.Load("Layout"));
            // Load() with no argument returns a dictionary keyed by the enum member's name, so the
            // ConfigEnum value is read back under TreeFontSize.ToString().
            Assert.Equal("14", again.Load()[ConfigEnum.TreeFontSize.ToString()]);
            // An absent key gives null, not an empty string.
            Assert.Null(again.Load("Missing"));

            Assert.True(again.Delete(new[] { "Layout" }));
            Assert.Null(again.Load("Layout"));
            Assert.Throws<ArgumentException>(() => new StrategySettingStorage(file, ""));
        }

        // The default storage is a file (the program's ./BrideMex.sqlite), not a folder SQLite cannot open.
        [Fact]
        public void SettingStorageWithDefaultArgumentsKeepsSettings()
        {
            // A fresh key each run, since the default storage file can outlive a test run.
            string key = "Key" + Guid.NewGuid().ToString("N");
            Assert.True(new StrategySettingStorage().Save(key, "1"));
            Assert.Equal("1", new StrategySettingStorage().Load(key));
            Assert.True(new StrategySettingStorage().Delete(new[] { key }));
        }

        /// <summary>The host with a cloud server that answers every sync request with the given reply.</summary>
        private class ReplyingHost : XQHost.XQAppInfoManager, BrideMex.Interface.Manager.IXQAppInfoManager
        {
            private readonly string _reply;

            public ReplyingHost(string folder, string reply) : base("user1", folder, folder)
            {
                _reply = reply;
            }

            /// <summary>
            /// The class declares the interface again, so calls through IXQAppInfoManager reach
            /// this hiding method instead of the base one that returns -1.
            /// </summary>
            public new int ExecSync_Request(int frameHeader, string requestXML, int flag, out string resultXML, string osLang)
            {
                resultXML = _reply;
                return 0;
            }
        }

        [Fact]
        public void SyncListThatCannotBeReadIsNotTakenAsAnEmptyServer()
        {
            // The server's record lacks its RefCount, so the list cannot be read.
            var host = new ReplyingHost(_dir, "<Result status='0'><UserAutoTrade SID='S1' UpdateTime='20261201-120000' /></Result>");
            // The local list holds the same SID and time as the server's record, so only the
            // unreadable record is different.
            var result = new SyncCheckResult
            {
                Local = new List<SyncListUnit> { new SyncListUnit { SID = "S1", UpdateTime = new DateTime(2026, 12, 1, 12, 0, 0) } },
                Insert = new List<SyncListUnit>(),
                Upload = new List<SyncListUnit>(),
                Delete = new List<SyncListUnit>()
            };

            // A non-zero result reports the failure, so the unreadable list is not treated as an
            // empty server.
            Assert.NotEqual(0, XSSyncHelper.CheckSyncList(host, BrideMex.Interface.Manager.XSSyncHeaderEnum.AutoTrade, ref result));
        }

        [Fact]
        public void VersionInfoIsKeptUnderTheKeyName()
        {
            string file = Path.Combine(_dir, "user.sqlite");
            var reader = new VersionInfoReader(file);
            // A key that has never been written gives false, with the out value set to an empty
            // string.
            Assert.False(reader.Get(VersionInfoKey.UserDataVersion, out string none));
            Assert.Equal(string.Empty, none);

            Assert.True(reader.Update(VersionInfoKey.UserDataVersion, "3"));
            // The second Update overwrites the first; a new reader on the same file reads back
            // "4".
            Assert.True(reader.Update(VersionInfoKey.UserDataVersion, "4"));
            Assert.True(new VersionInfoReader(file).Get(VersionInfoKey.UserDataVersion, out string version));
            Assert.Equal("4", version);
        }
    }
}
