using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrideMex;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.StrategyTreeView;
using Xunit;
using Engine = JalriLia.JalriLia;
using Tree = JalriLia.ClassifyTreeManager;

namespace Program.Tests.JalriLia
{
    [Collection("Engine")]
    public class PackageTests
    {
        private readonly EngineFixture _f;

        public PackageTests(EngineFixture f)
        {
            _f = f;
        }

        [Fact]
        public void ExportedPackageImportsTheStrategyBack() => EngineFixture.Host(() =>
        {
            var s = StrategyTreeTests.NewStrategy("匯出策略", "2330.TW,2317.TW");
            s.Notes = "匯出備註";
            Tree.TreeViewManager.CreateStrategy(Tree.TreeViewManager.GetRootItemBySystemType(TreeViewSystemType.User), s);
            string package = Path.Combine(_f.Root, "strategy.xat");
            var finished = new List<ImportFinishEventArgs>();
            ImportFinishEvent onFinish = (sender, e) => finished.Add(e);
            Engine.Instance.ImportFinish += onFinish;
            try
            {
                // The export writes the strategy into the single package file named here.
                Assert.True(BrideMexMgr.Instance.ExportStrategyByIDs(new List<string> { s.ID }, package, out string error));
                Assert.True(File.Exists(package));
                // The original is removed first, so that only the import can bring the strategy
                // back.
                Tree.TreeViewManager.RemoveItem(new List<string> { s.ID });
                Assert.DoesNotContain(s.ID, Engine.Instance.GetStrategyIDList());

                // The check gives the package's password and script ids, and Import needs both.
                Assert.Equal(ImportXQScriptManagerResult.SUCCESS, Engine.Instance.ImportCheck(package, out string password, out string scripts));
                // script-1 is the script id that NewStrategy gives every test strategy.
                Assert.Equal("script-1", scripts);
                Assert.True(Engine.Instance.Import(scripts, password));

                // The imported strategy is found by its name, and exactly one strategy must have
                // that name.
                string imported = Engine.Instance.GetStrategyIDList().Single(id => Engine.Instance.GetStrategyName(id) == "匯出策略");
                Assert.Equal("匯出備註", Engine.Instance.GetClonedStrategy(imported).Notes);
                Assert.Equal("2330.TW,2317.TW", Engine.Instance.GetClonedStrategy(imported).Symbols);
                Assert.NotNull(Tree.TreeViewManager.GetTreeItemSourceById(imported));
                Assert.Contains(finished, e => e.AutoTradeList.Any(r => r.ID == imported));
                Tree.TreeViewManager.RemoveItem(new List<string> { imported });
            }
            finally
            {
                Engine.Instance.ImportFinish -= onFinish;
            }
        });

        [Fact]
        public void AnExportWhoseFolderCannotBeMadeReportsFailure() => EngineFixture.Host(() =>
        {
            string id = StrategyTreeTests.AddStrategy("無法匯出", "2330.TW");
            // A plain file stands where the export needs a folder, so the folder cannot be
            // created.
            string notFolder = Path.Combine(_f.Root, "plain-file");
            File.WriteAllText(notFolder, "a file, not a folder");
            string package = Path.Combine(notFolder, "strategy.xat");
            try
            {
                Assert.False(BrideMexMgr.Instance.ExportStrategyByIDs(new List<string> { id }, package, out string error));
                Assert.NotEqual(string.Empty, error);
                Assert.False(File.Exists(package));
            }
            finally
            {
                Tree.TreeViewManager.RemoveItem(new List<string> { id });
            }
        });

        [Fact]
        public void AFileThatIsNoPackageIsRefused() => EngineFixture.Host(() =>
        {
            string notPackage = Path.Combine(_f.Root, "notes.xat");
            File.WriteAllText(notPackage, "not a strategy package");
            // A missing file returns UNKNOWREASON, but a file that exists and is not a package
            // throws instead.
            Assert.Equal(ImportXQScriptManagerResult.UNKNOWREASON, Engine.Instance.ImportCheck(Path.Combine(_f.Root, "missing.xat"), out _, out _));
            Assert.ThrowsAny<System.Exception>(() => Engine.Instance.ImportCheck(notPackage, out _, out _));
        });
    }
}
