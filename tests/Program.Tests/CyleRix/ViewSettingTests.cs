using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Utilities.Storage;
using Xunit;

namespace Program.Tests.CyleRix
{
    /// <summary>
    /// The strategy centre's font and layout settings and its page kinds (028 enums as 003 uses
    /// them): what is saved is read back under the readers' keys, the stored level names are
    /// levels of the font and ratio tables, and the executing overview tab asks for the page
    /// kind the overview is served for. (The WPF classes themselves don't run under Mono.)
    /// </summary>
    public class ViewSettingTests
    {
        [Fact]
        public void FontAndLayoutSettingsAreReadUnderTheKeysTheyAreSavedUnder()
        {
            string file = Path.Combine(Path.GetTempPath(), "bridemex-view-" + Guid.NewGuid().ToString("N") + ".sqlite");
            // What the A+/A- buttons and the sliders save (ViewSettingManager.Push*).
            new StrategySettingStorage(file, "BrideMexSettings").Save(new[]
            {
                new KeyValuePair<ConfigEnum, string>(ConfigEnum.XFontSize, FontSizeLevel.Level7.ToString()),
                new KeyValuePair<ConfigEnum, string>(ConfigEnum.XTreeSize, FontSizeLevel.Level4.ToString()),
                new KeyValuePair<ConfigEnum, string>(ConfigEnum.XRatio, RatioLevel.Level3.ToString()),
            });

            // Read back as ConfigParameter does at login: stored names parsed to keys.
            var read = new StrategySettingStorage(file, "BrideMexSettings").Load()
                .ToDictionary(kv => (ConfigEnum)Enum.Parse(typeof(ConfigEnum), kv.Key), kv => kv.Value);

            foreach (var key in new[] { ConfigEnum.FontSize, ConfigEnum.FontLevel, ConfigEnum.StrategyFontSize, ConfigEnum.FontSetting,
                ConfigEnum.FontSizeLevel, ConfigEnum.FONT_SIZE, ConfigEnum.FontSizePreset })
            {
                Assert.Equal(FontSizeLevel.Level7, (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), read[key]));
            }
            Assert.Equal(FontSizeLevel.Level4, (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), read[ConfigEnum.TreeFontSize]));
            Assert.Equal(FontSizeLevel.Level4, (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), read[ConfigEnum.XSTreeFontInfo]));
            Assert.Equal(RatioLevel.Level3, (RatioLevel)Enum.Parse(typeof(RatioLevel), read[ConfigEnum.PanelRatio]));
            Assert.Equal(RatioLevel.Level3, (RatioLevel)Enum.Parse(typeof(RatioLevel), read[ConfigEnum.XQPanelRatio]));
            try { File.Delete(file); } catch (IOException) { }
        }

        [Fact]
        public void LevelsStepByOneNamedSizesAreTableLevelsAndTheOverviewIsOnePageKind()
        {
            // The font table holds Level3..Level12 (toolbar Level3..Level7), the ratio table
            // Level1..Level10; FontSizeSelector steps a level by +1.
            for (int n = 3; n < 12; n++)
            {
                Assert.Equal((FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), "Level" + (n + 1)), (FontSizeLevel)((int)Enum.Parse(typeof(FontSizeLevel), "Level" + n) + 1));
            }
            for (int n = 1; n < 10; n++)
            {
                Assert.Equal((RatioLevel)Enum.Parse(typeof(RatioLevel), "Level" + (n + 1)), (RatioLevel)((int)Enum.Parse(typeof(RatioLevel), "Level" + n) + 1));
            }
            Assert.All(new[] { FontSizeLevel.Larger, FontSizeLevel.Middle, FontSizeLevel.Medium, FontSizeLevel.Normal, FontSizeLevel.Fontsize_Normal - 1 },
                level => Assert.InRange(level, FontSizeLevel.Level3, FontSizeLevel.Level12));
            Assert.InRange(FontSizeLevel.Largest, FontSizeLevel.Level3, FontSizeLevel.Level7);
            Assert.All(new[] { RatioLevel.Seven, RatioLevel.Three, RatioLevel.Default },
                level => Assert.InRange(level, RatioLevel.Level1, RatioLevel.Level10));

            // The main window asks for the executing overview as (ExecutingOverview, None);
            // SplitPageCreator serves the overview page for (SmartOrderUI, ChildPage).
            Assert.Equal(TreeViewSystemType.SmartOrderUI, TreeViewSystemType.ExecutingOverview);
            Assert.Equal(TreeViewItemType.ChildPage, TreeViewItemType.None);
        }
    }
}
