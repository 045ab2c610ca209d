using System.Collections.Generic;
using System.Linq;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;
using Xunit;
using Engine = JalriLia.JalriLia;
using Tree = JalriLia.ClassifyTreeManager;

namespace Program.Tests.JalriLia
{
    [Collection("Engine")]
    public class StrategyTreeTests
    {
        private readonly EngineFixture _f;

        public StrategyTreeTests(EngineFixture f)
        {
            _f = f;
        }

        /// <summary>
        /// Builds a strategy that is in neither the tree nor the engine. Package tests expect the
        /// script id script-1, and execute tests at the Disabled level rely on frequency 8 being
        /// allowed.
        /// </summary>
        internal static XSTradeStrategy NewStrategy(string name, string symbols)
        {
            var s = Engine.Instance.GetNewStrategy();
            s.Name = name;
            s.Symbols = symbols;
            s.ScriptSetting.Freq = 8;
            s.ScriptSetting.Script.ScriptID = "script-1";
            s.ScriptSetting.Script.GroupID = "g";
            s.ScriptSetting.Script.Name = "突破策略";
            return s;
        }

        /// <summary>A new strategy added under the user's root; its id.</summary>
        internal static string AddStrategy(string name, string symbols, int freq = 8)
        {
            var s = NewStrategy(name, symbols);
            // Set again after NewStrategy, because NewStrategy always sets 8.
            s.ScriptSetting.Freq = freq;
            Tree.TreeViewManager.CreateStrategy(Tree.TreeViewManager.GetRootItemBySystemType(TreeViewSystemType.User), s);
            return s.ID;
        }

        [Fact]
        public void AddRenameModifyMoveAndDeleteAStrategyInTheTree() => EngineFixture.Host(() =>
        {
            var tree = Tree.TreeViewManager;
            var root = tree.GetRootItemBySystemType(TreeViewSystemType.User);
            var folder = tree.CreateFolderTreeItem(root);
            var strategy = NewStrategy("均線策略", "2330.TW,2317.TW");
            tree.CreateStrategy(root, strategy);

            Assert.Contains(strategy.ID, Engine.Instance.GetStrategyIDList());
            Assert.Equal(root.ItemId, tree.GetTreeItemSourceById(strategy.ID).ParentItemId);

            // Spaces around the new name are trimmed, both in the engine and in the tree.
            Assert.True(tree.ReNameTreeItem(strategy.ID, " 均線策略二 "));
            Assert.Equal("均線策略二", Engine.Instance.GetStrategyName(strategy.ID));
            Assert.Equal("均線策略二", tree.GetTreeItemSourceById(strategy.ID).ItemName);

            // Pushed to the phone only: the push group lists it as such.
            tree.PushToPhoneProcess(new[] { strategy.ID }, true);
            Engine.Instance.SetStrategyPushTarget(strategy.ID, PushTarget.PhoneMessage);
            Assert.Equal(TreeViewItemSubType.OnlyApp, tree.GetIntegralTree().Single(i => i.SystemType == TreeViewSystemType.Push && i.ItemId == strategy.ID).SubType);

            var copy = Engine.Instance.GetClonedStrategy(strategy.ID);
            copy.Notes = "盤中";
            Engine.Instance.ModifyStrategy(copy);
            Assert.Equal("盤中", Engine.Instance.GetClonedStrategy(strategy.ID).Notes);

            // The first argument is the new parent and the array holds the items to move.
            Assert.True(tree.MoveTreeItem(folder.ItemId, new[] { strategy.ID }));
            Assert.Equal(folder.ItemId, tree.GetTreeItemSourceById(strategy.ID).ParentItemId);
            // A folder cannot move under its own content.
            Assert.False(tree.MoveTreeItem(strategy.ID, new[] { folder.ItemId }));

            // Everything above is in the user's database: a new login reads it back.
            BrideMexMgr.Instance.LogOut();
            BrideMexMgr.Instance.Login();
            Assert.Equal("盤中", Engine.Instance.GetClonedStrategy(strategy.ID).Notes);
            Assert.Equal(folder.ItemId, Tree.TreeViewManager.GetTreeItemSourceById(strategy.ID).ParentItemId);

            // Removing the folder together with its strategy also drops the strategy from the
            // engine.
            Assert.True(Tree.TreeViewManager.RemoveItem(new List<string> { strategy.ID, folder.ItemId }));
            Assert.DoesNotContain(strategy.ID, Engine.Instance.GetStrategyIDList());
            Assert.Null(Tree.TreeViewManager.GetTreeItemSourceById(strategy.ID));
            Assert.Null(Tree.TreeViewManager.GetTreeItemSourceById(folder.ItemId));
        });

        [Fact]
        public void EmptyAndTakenNamesAreRefused() => EngineFixture.Host(() =>
        {
            var tree = Tree.TreeViewManager;
            var root = tree.GetRootItemBySystemType(TreeViewSystemType.User);
            var strategy = NewStrategy("唯一名稱", "2330.TW");
            tree.CreateStrategy(root, strategy);
            try
            {
                // A name of whitespace alone counts as no name.
                Assert.Equal(NameCheck.NoName, Engine.Instance.IsStrategyNameLegal(" "));
                Assert.Equal(NameCheck.Duplicate, Engine.Instance.IsStrategyNameLegal("唯一名稱"));
                Assert.Equal(NameCheck.OK, Engine.Instance.IsStrategyNameLegal("另一個"));

                // The tree's check under a parent gives the same verdicts as the engine's check.
                Assert.False(tree.CreateNameVerification(root.ItemId, string.Empty).IsPass);
                Assert.False(tree.CreateNameVerification(root.ItemId, "唯一名稱").IsPass);
                Assert.True(tree.CreateNameVerification(root.ItemId, "另一個").IsPass);
            }
            finally
            {
                tree.RemoveItem(new List<string> { strategy.ID });
            }
        });
    }
}
