using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Xunit;
using static Program.Tests.XQEngineExcelAddIn.AddInHost;

namespace Program.Tests.XQEngineExcelAddIn
{
    /// <summary>
    /// Tests in this collection run one at a time, so no two wizards drive the same host at once.
    /// </summary>
    [Collection("DAQEngine")]
    public class RibbonFormsTests
    {
        [Fact]
        public void QuoteWizardWritesQuoteFormulasForTwoSymbolsAndTwoFields()
        {
            AddInHost host = new AddInHost();
            dynamic f = null;

            // Steps that return a condition hold up what follows: Finish is pressed only once the
            // list holds both symbols.
            host.Click("QuoteBtn",
                () => (f = Form("QuoteWizardForm")) != null,
                () => { Ctl(f, "Step1_QueryStockNOTextBox").Text = "2330.TW"; Press(f, "Step1_AddOneSymbolBtn"); return true; },
                () => { Ctl(f, "Step1_QueryStockNOTextBox").Text = "2303.TW"; Press(f, "Step1_AddOneSymbolBtn"); return true; },
                () => Items(f, "Step1_SelectionStockListView").Length == 2,
                () => { Press(f, "FinishBtn"); return true; },
                () => { Ctl(f, "Step2_QuoteFieldCategoryComboBox").SelectedIndex = 1; return true; },
                () => { Select(f, "Step2_QueryFieldListView", "成交價"); Press(f, "Step2_AddFieldBtn"); return true; },
                () => { Select(f, "Step2_QueryFieldListView", "總量"); Press(f, "Step2_AddFieldBtn"); return true; },
                () => Items(f, "Step2_SelectionFieldListView").Length == 2,
                () => { Press(f, "FinishBtn"); return true; });

            // Two fixed columns come first, then the fields in the order they were added.
            Assert.Equal(new[] { "代碼", "名稱", "成交價", "總量" }, Enumerable.Range(1, 4).Select(c => host.Cell(1, 1, c)).ToArray());
            // Both the first and the fourth cell of the symbol's row hold the same formula,
            // because the row is written as one array formula (checked below).
            Assert.Equal("=ALDEDOR|Quote!'2330.TW-ID,Name,Price,TotalVolume'", host.Cell(1, 2, 1));
            Assert.Equal("=ALDEDOR|Quote!'2330.TW-ID,Name,Price,TotalVolume'", host.Cell(1, 2, 4));
            Assert.Equal("=ALDEDOR|Quote!'2303.TW-ID,Name,Price,TotalVolume'", host.Cell(1, 3, 1));
            Assert.True(((Range)host.App.ActiveCell[2, 1]).HasArray());
        }

        [Fact]
        public void QuoteWizardRefusesSymbolOutsideAllowedMarkets()
        {
            AddInHost host = new AddInHost();
            dynamic f = null;
            string sMessage = null;

            host.Click("QuoteBtn",
                () => (f = Form("QuoteWizardForm")) != null,
                () => { Ctl(f, "Step1_QueryStockNOTextBox").Text = "AAPL.US"; f.BeginInvoke((Action)(() => Press(f, "Step1_AddOneSymbolBtn"))); return true; },
                () => (sMessage = MessageBoxText()) != null,
                () => CloseMessageBox(),
                () => { Press(f, "CancelBtn"); return true; });

            Assert.Equal("此商品所屬市場未開放使用", sMessage);
            // A refused symbol writes nothing to the sheet.
            Assert.Null(host.Cell(1, 1, 1));
        }

        [Fact]
        public void HistoryDataWritesOneSheetPerSymbol()
        {
            AddInHost host = new AddInHost();
            dynamic f = null;

            host.Click("HistoryDataBtn",
                () => (f = Form("HistoryDataForm")) != null,
                () => { Ctl(f, "Step1_QueryStockNOTextBox").Text = "2330.TW"; Press(f, "Step1_AddOneSymbolBtn"); return true; },
                () => { Ctl(f, "Step1_QueryStockNOTextBox").Text = "2303.TW"; Press(f, "Step1_AddOneSymbolBtn"); return true; },
                () => Items(f, "Step1_SelectionStockListView").Length == 2,
                () => { Press(f, "FinishBtn"); return true; },
                () => { Ctl(f, "DataCountSpin").Value = 5m; Select(f, "Step2_QueryFieldListView", "Open"); Press(f, "Step2_AddFieldBtn"); return true; },
                () => { Select(f, "Step2_QueryFieldListView", "Close"); Press(f, "Step2_AddFieldBtn"); return true; },
                () => Items(f, "Step2_SelectionFieldListView").Length == 2,
                () => { Press(f, "FinishBtn"); return true; });

            // One worksheet per symbol, in the order the symbols were added.
            Assert.Equal(2, host.App.Worksheets.Count);
            Assert.Equal("台積電(2330.TW)", host.App.Worksheets[1].Name);
            Assert.Equal("聯電(2303.TW)", host.App.Worksheets[2].Name);
            Assert.Equal("台積電(2330.TW)", host.Cell(1, 1, 1));
            Assert.Equal("Open", host.Cell(1, 1, 2));
            Assert.Equal("=ALDEDOR|Hist!'2330.TW-Day-5-IDS,Open,Close'", host.Cell(1, 2, 1));
            Assert.Equal("=ALDEDOR|Hist!'2303.TW-Day-5-IDS,Open,Close'", host.Cell(2, 6, 1));
        }

        [Fact]
        public void KBarDataWritesKlineFormulas()
        {
            AddInHost host = new AddInHost();
            dynamic f = null;

            host.Click("KBarDataBtn",
                () => (f = Form("KBarDataForm")) != null,
                () => { Ctl(f, "QueryStockNOTextBox").Text = "2330"; Press(f, "SearchBtn"); return true; },
                () => Ctl(f, "QueryStockNOTextBox").Text == "2330.TW 台積電",
                () => { Ctl(f, "DataCountSpin").Value = 3m; Ctl(f, "FinishBtn").PerformClick(); return true; });

            Assert.Equal("台積電(2330.TW)", host.Cell(1, 1, 1));
            Assert.Equal("開盤", host.Cell(1, 1, 2));
            // A count of 3 fills rows 2 to 4 with the formula, and row 5 stays empty.
            Assert.Equal("=ALDEDOR|Kline!'2330.TW-Day-3'", host.Cell(1, 2, 1));
            Assert.Equal("=ALDEDOR|Kline!'2330.TW-Day-3'", host.Cell(1, 4, 6));
            Assert.Null(host.Cell(1, 5, 1));
        }

        [Fact]
        public void KBarSearchDialogPicksSymbolFoundByName()
        {
            AddInHost host = new AddInHost();
            dynamic f = null, search = null;

            host.Click("KBarDataBtn",
                () => (f = Form("KBarDataForm")) != null,
                () => { Ctl(f, "QueryStockNOTextBox").Text = "台"; Press(f, "SearchBtn"); return true; },
                () => (search = Form("StockSearchForm")) != null,
                () => Items(search, "QueryStockListView").Length == 2,
                () =>
                {
                    Assert.Equal(new[] { "1101.TW", "2330.TW" }, ItemTexts(search, "QueryStockListView"));
                    ClickItem(search, "QueryStockListView", "2330.TW");
                    return true;
                },
                () => Ctl(f, "QueryStockNOTextBox").Text == "2330.TW 台積電",
                () => { Ctl(f, "DataCountSpin").Value = 2m; Ctl(f, "FinishBtn").PerformClick(); return true; });

            Assert.Equal("=ALDEDOR|Kline!'2330.TW-Day-2'", host.Cell(1, 2, 1));
        }

        [Fact]
        public void IndustryWalksAreaCountryGroupSubGroup()
        {
            AddInHost host = new AddInHost();
            dynamic f = null;

            host.Click("IndustryBtn",
                () => (f = Form("IndustryForm")) != null,
                () => Items(f, "QueryStockListView").Length == 2,
                () =>
                {
                    Assert.Equal(new[] { "台灣", "日本" }, Texts(Ctl(f, "CountryComboBox").Items));
                    Assert.Equal(new[] { "物價", "就業" }, Texts(Ctl(f, "SubGroupComboBox").Items));
                    // Choosing the second subgroup narrows the list to a single item.
                    Ctl(f, "SubGroupComboBox").SelectedIndex = 1;
                    return true;
                },
                () => Items(f, "QueryStockListView").Length == 1 && Items(f, "QueryStockListView")[0].Text == "失業率",
                () => { Press(f, "AddAllBtn"); Press(f, "FinishBtn"); return true; });

            Assert.Equal("日期(日線圖)", host.Cell(1, 1, 1));
            Assert.Equal("失業率", host.Cell(1, 1, 2));
            Assert.StartsWith("=ALDEDOR|MacroIndustry!'Day-", host.Cell(1, 2, 1));
            Assert.EndsWith("-TWUNEMP|134'", host.Cell(1, 2, 2));
        }
    }
}
