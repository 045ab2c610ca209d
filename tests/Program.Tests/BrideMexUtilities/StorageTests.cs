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
            _ = PlainLog.Folder;
            _dir = Path.Combine(Path.GetTempPath(), "bridemex-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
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

            var reopened = new StrategyDataStorage<StrategyTreeItemSource>(file);
            var all = reopened.Load().OrderBy(i => i.ItemId).ToList();
            Assert.Equal(new[] { "a", "b" }, all.Select(i => i.ItemId));
            Assert.Equal("renamed", all[0].ItemName);
            Assert.Equal("b", all[0].ParentItemId);
            Assert.Equal(TreeViewItemType.Folder, all[1].ItemType);

            Assert.Equal("Folder", reopened.Load(new[] { "b" }).Single().ItemName);
            Assert.True(reopened.DeleteRange(new[] { "a" }));
            Assert.Equal(new[] { "b" }, reopened.Load().Select(i => i.ItemId));
        }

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
            Assert.Equal("14", again.Load()[ConfigEnum.TreeFontSize.ToString()]);
            Assert.Null(again.Load("Missing"));

            Assert.True(again.Delete(new[] { "Layout" }));
            Assert.Null(again.Load("Layout"));
            Assert.Throws<ArgumentException>(() => new StrategySettingStorage(file, ""));
        }

        [Fact]
        public void VersionInfoIsKeptUnderTheKeyName()
        {
            string file = Path.Combine(_dir, "user.sqlite");
            var reader = new VersionInfoReader(file);
            Assert.False(reader.Get(VersionInfoKey.UserDataVersion, out string none));
            Assert.Equal(string.Empty, none);

            Assert.True(reader.Update(VersionInfoKey.UserDataVersion, "3"));
            Assert.True(reader.Update(VersionInfoKey.UserDataVersion, "4"));
            Assert.True(new VersionInfoReader(file).Get(VersionInfoKey.UserDataVersion, out string version));
            Assert.Equal("4", version);
        }
    }
}
