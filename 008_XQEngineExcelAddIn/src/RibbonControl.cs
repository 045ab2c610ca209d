/*
 * Adds a ribbon group to Excel whose four buttons each open a dialog and then write data-feed
 * formulas into the sheet, starting from the active cell. The feeds are single-cell DDE links,
 * multi-cell DDE array formulas or RTD calls. Each button handler reads the dialog's choices and
 * may first check for free space with CheckSpace_Formula or CheckSpace_AnyValue. It then writes a
 * header row and fills data rows below it. The history and industry handlers turn a date range
 * into a row count through DateTimeCalculate when the user gave no count, and the history handler
 * also picks or adds a worksheet per stock, named by AdjustSheetName. Each button handler catches
 * and logs its own exceptions through GlobalData.LogException, and the ribbon registers itself in
 * GlobalData.MenuControl on load.
 */
using DAQEngineComm.Data;
using Microsoft.Office.Interop.Excel;
using XQEngineExcelAddIn.Form;
using System;

namespace XQEngineExcelAddIn
{
    /// <summary>
    /// VSTO ribbon for Excel workbooks. Its controls are built in InitializeComponent, and its
    /// click handlers hold all of the formula-writing logic.
    /// </summary>
    public class RibbonControl : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Upper bound on how many fields one DDE array formula carries. In the array branches,
        /// fields beyond this count are written as one-cell formulas to the right of the array
        /// block, so 12 fields give a 9-column array plus 3 single cells.
        /// </summary>
        private const int _MaxArrayFieldCount = 9;
        /// <summary>
        /// Excel's limit on worksheet name length. AdjustSheetName trims the stock name so the
        /// final sheet name fits within it.
        /// </summary>
        private const int _MaxSheetNameLength = 31;

        /// <summary>
        /// Designer container, released in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tab1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup RibbonGroupName;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton QuoteBtn;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton KBarDataBtn;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton HistoryDataBtn;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton IndustryBtn;

        private void RibbonControl_Load(object sender, Microsoft.Office.Tools.Ribbon.RibbonUIEventArgs e)
        {
            // Publishes this instance in shared state so other code can reach the ribbon after
            // Excel loads it.
            GlobalData.MenuControl = this;
        }

        private void RibbonControl_Close(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Writes a quote grid: one header row of field names, then one row per stock with one
        /// column per field. It first checks the target area with CheckSpace_Formula and stops if
        /// the user declines to overwrite.
        /// </summary>
        private void QuoteBtn_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            try
            {
                QuoteWizardForm dlgPopup = new QuoteWizardForm();

                // Only Cancel aborts here. Any other dialog result goes on to write formulas.
                if (dlgPopup.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }

                // Rows are the stocks plus one for the header row. For example, 3 stocks and 4
                // fields make the check scan a 4 by 4 block starting at the active cell.
                if (CheckSpace_Formula(dlgPopup.ResultDataStockNOList.Count + 1, dlgPopup.ResultQuoteFieldIDList.Count) == false)
                {
                    return;
                }

                // Indexing a one-cell Range with [r, c] is relative to that cell, so cell[1, 1] is
                // the active cell itself and every write below spreads down and right from it.
                Range cell = GlobalData.ThisApp.Application.ActiveCell;

                // Starting offsets are 1-based relative to the active cell. The header goes in the
                // first row and data starts in the row after it.
                const int nRowStart = 1;
                const int nColStart = 1;
                int row = nRowStart;
                int col = nColStart;

                if (dlgPopup.UseDDE == true)
                {
                    // Single-formula mode gives every stock/field cell its own DDE link, keyed by
                    // stock number and the field's Excel name.
                    if (dlgPopup.UseSingleFormulaOnCell == true)
                    {
                        for (int iFieldIndex = 0; iFieldIndex < dlgPopup.ResultQuoteFieldIDList.Count; iFieldIndex++)
                        {
                            cell[row, col + iFieldIndex] = QuoteFieldMgr.instance.GetFieldName(dlgPopup.ResultQuoteFieldIDList[iFieldIndex]);
                        }
                        row++;

                        for (int iStockNOIter = 0; iStockNOIter < dlgPopup.ResultDataStockNOList.Count; iStockNOIter++)
                        {
                            for (int iFieldIndex = 0; iFieldIndex < dlgPopup.ResultQuoteFieldIDList.Count; iFieldIndex++)
                            {
                                string sFieldID = dlgPopup.ResultQuoteFieldIDList[iFieldIndex];
                                string sStockNO = dlgPopup.ResultDataStockNOList[iStockNOIter];

                                string sExceldata = QuoteFieldMgr.instance.GetFieldExcelName(sFieldID);
                                // The DDE item is quoted with single quotes and joins the stock
                                // number and field name with a dash.
                                cell[row + iStockNOIter, col + iFieldIndex] = "=ALDEDOR|Quote!'" + sStockNO + "-" + sExceldata + "'";
                            }
                        }
                    }
                    else
                    {
                        // Array mode writes one FormulaArray per stock row. That formula lists up
                        // to _MaxArrayFieldCount field names separated by commas.
                        int nFieldCount = dlgPopup.ResultQuoteFieldIDList.Count;
                        for (int iFieldIndex = 0; iFieldIndex < nFieldCount; iFieldIndex++)
                        {
                            cell[row, col + iFieldIndex] = QuoteFieldMgr.instance.GetFieldName(dlgPopup.ResultQuoteFieldIDList[iFieldIndex]);
                        }

                        row++;
                        System.Text.StringBuilder strFields = new System.Text.StringBuilder();
                        for (int iStockNOIter = 0; iStockNOIter < dlgPopup.ResultDataStockNOList.Count; iStockNOIter++)
                        {
                            string sStockNO = dlgPopup.ResultDataStockNOList[iStockNOIter];

                            // The builder is reused across stocks, so it must be cleared or fields
                            // from the previous stock would carry into this one.
                            strFields.Clear();
                            for (int iFieldIndex = 0; iFieldIndex < Math.Min(nFieldCount, _MaxArrayFieldCount); iFieldIndex++)
                            {
                                string sFieldID = dlgPopup.ResultQuoteFieldIDList[iFieldIndex];
                                string sExceldata = QuoteFieldMgr.instance.GetFieldExcelName(sFieldID);

                                // A comma goes only between names, so the list has no leading
                                // separator.
                                if (strFields.Length > 0)
                                {
                                    strFields.Append(",");
                                }
                                strFields.AppendFormat("{0}", sExceldata);
                            }

                            // With more fields than one array may hold, the array covers the first
                            // _MaxArrayFieldCount columns and the rest get per-cell links.
                            if (nFieldCount > _MaxArrayFieldCount)
                            {
                                // Bias is the active cell's offset from A1. Subtracting it from an
                                // index cancels the offset that indexing off the active cell adds.
                                // With the active cell at C5 (bias 4 rows, 2 columns), cell[2 - 4
                                // + i, 1 - 2] resolves to worksheet row 2 + i, column 1.
                                int nBiasRow = cell.Row - 1;
                                int nBiasCol = cell.Column - 1;

                                object from = cell[row - nBiasRow + iStockNOIter, col - nBiasCol];
                                int toRowIndex = (row + iStockNOIter) - nBiasRow;
                                // The end column is the start column plus the array width minus
                                // one, so with col 1 the array spans worksheet columns 1 to 9.
                                int toColIndex = (col + _MaxArrayFieldCount - nBiasCol) - 1;
                                object to = cell[toRowIndex, toColIndex];
                                cell.Range[from, to].FormulaArray = "=ALDEDOR|Quote!'" + sStockNO + "-" + strFields.ToString() + "'";

                                // Field indexes continue from _MaxArrayFieldCount, so these
                                // single-cell links fill the columns directly after the array
                                // block in the same row.
                                for (int iFieldIndex = _MaxArrayFieldCount; iFieldIndex < nFieldCount; iFieldIndex++)
                                {
                                    string sFieldID = dlgPopup.ResultQuoteFieldIDList[iFieldIndex];
                                    string sExceldata = QuoteFieldMgr.instance.GetFieldExcelName(sFieldID);
                                    cell[row + iStockNOIter, col + iFieldIndex] = "=ALDEDOR|Quote!'" + sStockNO + "-" + sExceldata + "'";
                                }
                            }
                            else
                            {
                                // No overflow, so one array spans all nFieldCount columns of this
                                // stock's row. For example, 5 fields with col 1 give worksheet
                                // columns 1 to 5.
                                int nBiasRow = cell.Row - 1;
                                int nBiasCol = cell.Column - 1;
                                object from = cell[row - nBiasRow + iStockNOIter, col - nBiasCol];
                                int toRowIndex = row + iStockNOIter - nBiasRow;
                                int toColIndex = (col + nFieldCount - nBiasCol) - 1;
                                object to = cell[toRowIndex, toColIndex];
                                cell.Range[from, to].FormulaArray = "=ALDEDOR|Quote!'" + sStockNO + "-" + strFields.ToString() + "'";
                            }
                        }
                    }
                }
                else
                {
                    // RTD mode writes one formula per cell with the same header layout, passing
                    // "stock-field" as the topic string to the RTD server.
                    for (int iFieldIndex = 0; iFieldIndex < dlgPopup.ResultQuoteFieldIDList.Count; iFieldIndex++)
                    {
                        cell[row, col + iFieldIndex] = QuoteFieldMgr.instance.GetFieldName(dlgPopup.ResultQuoteFieldIDList[iFieldIndex]);
                    }
                    row++;

                    for (int iStockNOIter = 0; iStockNOIter < dlgPopup.ResultDataStockNOList.Count; iStockNOIter++)
                    {
                        for (int iFieldIndex = 0; iFieldIndex < dlgPopup.ResultQuoteFieldIDList.Count; iFieldIndex++)
                        {
                            string sFieldID = dlgPopup.ResultQuoteFieldIDList[iFieldIndex];
                            string sStockNO = dlgPopup.ResultDataStockNOList[iStockNOIter];

                            string sExceldata = QuoteFieldMgr.instance.GetFieldExcelName(sFieldID);
                            cell[row + iStockNOIter, col + iFieldIndex] = string.Format("=RTD(\"xqrtd.rtdserver\",,\"{0}\")", sStockNO + "-" + sExceldata);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
        }

        /// <summary>
        /// Writes one history block per selected stock. Each stock gets its own sheet, named by
        /// AdjustSheetName, with a header row and then lDataCount data rows. The data rows hold
        /// one-cell DDE links, array DDE formulas or RTD calls, depending on the dialog options.
        /// </summary>
        private void HistoryDataBtn_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            try
            {
                HistoryDataForm dlgPopup = new HistoryDataForm();

                if (dlgPopup.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }

                Range cell = GlobalData.ThisApp.Application.ActiveCell;

                int nRowStart = 1;
                int nColStart = 1;
                int row = nRowStart;
                int col = nColStart;

                // These defaults apply when the user gave an explicit count. Otherwise
                // DateTimeCalculate replaces the count and both date strings.
                string sExcelDataSource = dlgPopup.SelectFreq.ExcelName;
                string sStartDate = dlgPopup.StartDate.ToString(@"yyyyMMdd");
                string sEndDate = dlgPopup.EndDate.ToString(@"yyyyMMdd");
                long lDataCount = dlgPopup.DataCount;
                int nFieldCount = dlgPopup.ResultHistFieldTypeList.Count;
                if (!dlgPopup.UseDataCount)
                {
                    // When working from a date range, the row count comes from the span length at
                    // the chosen frequency. For monthly data the date strings are also snapped to
                    // the first of the month.
                    DateTimeCalculate(dlgPopup.SelectFreq.Type, dlgPopup.StartDate, dlgPopup.EndDate,
                                        out lDataCount, out sStartDate, out sEndDate);
                }

                // Each entry pairs a display name (Item1) with a stock ID (Item2). The ID is what
                // every formula refers to.
                foreach (Tuple<string, string> item in dlgPopup.ResultDataStockNameIDList)
                {
                    // The sheet name is computed before any sheet is chosen, so the duplicate
                    // count in AdjustSheetName only sees sheets that exist at this point.
                    string sAdjustSheetName = AdjustSheetName(item.Item1, item.Item2);

                    // The block needs lDataCount + 1 rows (header plus data) and one column per
                    // field. Any non-empty cell counts as occupied, and no prompt is shown.
                    if (!CheckSpace_AnyValue(cell, lDataCount + 1, dlgPopup.ResultHistFieldTypeList.Count))
                    {
                        int nSheetCount = GlobalData.ThisApp.Application.Worksheets.Count;
                        int nIndex;
                        // Searches the sheets after the active one, in order, for one whose
                        // top-left block starting at A1 is empty. The loop leaves nIndex at
                        // nSheetCount + 1 when none qualifies.
                        for (nIndex = GlobalData.ThisApp.Application.ActiveSheet.Index + 1; nIndex <= nSheetCount; nIndex++)
                        {
                            cell = GlobalData.ThisApp.Application.Worksheets[nIndex].Cells;
                            if (CheckSpace_AnyValue(cell, lDataCount + 1, dlgPopup.ResultHistFieldTypeList.Count))
                            {
                                break;
                            }
                        }

                        _Worksheet excelSheet;
                        // Reaching nSheetCount + 1 means no later sheet was free, so a new sheet
                        // is added after the last one. That new sheet then sits at index
                        // nSheetCount + 1, which the next lines address.
                        if (nIndex == nSheetCount + 1)
                        {
                            excelSheet = GlobalData.ThisApp.Application.Worksheets.Add(Type.Missing, GlobalData.ThisApp.Application.Worksheets[nSheetCount], Type.Missing, Type.Missing);
                        }
                        else
                        {
                            excelSheet = GlobalData.ThisApp.Application.Worksheets[nIndex];
                        }

                        // Points cell at the chosen sheet's A1-based Cells. This target stays in
                        // place for the following stocks, so their free-space check starts on this
                        // sheet.
                        cell = GlobalData.ThisApp.Application.Worksheets[nIndex].Cells;
                        excelSheet.Name = sAdjustSheetName;
                    }
                    else
                    {
                        // Enough room at the current cell keeps the data on the active sheet,
                        // which is renamed for this stock.
                        GlobalData.ThisApp.Application.ActiveWorkbook.ActiveSheet.Name = sAdjustSheetName;
                    }

                    // Row and column are reset for every stock because the previous iteration
                    // advanced row past its header.
                    row = nRowStart;
                    col = nColStart;

                    // The first header cell holds the stock label, so field names are written only
                    // from the second field on.
                    cell[row, col] = item.Item1 + "(" + item.Item2 + ")";
                    for (int iFieldIndex = 1; iFieldIndex < dlgPopup.ResultHistFieldTypeList.Count; iFieldIndex++)
                    {
                        cell[row, col + iFieldIndex] = DAQEngineComm.Data.HistFieldMgr.instance.GetFieldName(dlgPopup.ResultHistFieldTypeList[iFieldIndex]);
                    }
                    row++;

                    if (dlgPopup.UseDDE == true)
                    {
                        if (dlgPopup.UseSingleFormulaOnCell == true)
                        {
                            // Each data cell gets its own DDE link carrying the row offset iRow
                            // and a "-Single" marker. The date-range variant also passes both
                            // dates.
                            for (long iRow = 0; iRow < lDataCount; iRow++)
                            {
                                for (int iCol = 0; iCol < dlgPopup.ResultHistFieldTypeList.Count; iCol++)
                                {
                                    HistFieldType type = dlgPopup.ResultHistFieldTypeList[iCol];
                                    string sFieldID = HistFieldMgr.instance.GetFieldExcelID(type);
                                    // With an explicit count only the count is sent. With a date
                                    // range, the start and end dates go in front of the derived
                                    // count.
                                    if (dlgPopup.UseDataCount)
                                    {
                                        cell[row + iRow, col + iCol] = "=" + "ALDEDOR|Hist!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + lDataCount + "-" + sFieldID + "-" + iRow + "-Single" + (char)39;
                                    }
                                    else
                                    {
                                        cell[row + iRow, col + iCol] = "=" + "ALDEDOR|Hist!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + sStartDate + "-" + sEndDate + "-" + lDataCount + "-" + sFieldID + "-" + iRow + "-Single" + (char)39;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Array mode joins up to _MaxArrayFieldCount field IDs with commas
                            // into one FormulaArray covering every data row.
                            System.Text.StringBuilder strFields = new System.Text.StringBuilder();
                            strFields.Clear();
                            for (int iFieldIndex = 0; iFieldIndex < Math.Min(nFieldCount, _MaxArrayFieldCount); iFieldIndex++)
                            {
                                HistFieldType type = dlgPopup.ResultHistFieldTypeList[iFieldIndex];
                                string sFieldID = DAQEngineComm.Data.HistFieldMgr.instance.GetFieldExcelID(type);

                                if (strFields.Length > 0)
                                {
                                    strFields.Append(",");
                                }
                                strFields.AppendFormat("{0}", sFieldID);
                            }

                            // With more fields than one array may hold, the array covers the first
                            // columns and the extra fields fall back to per-cell "-Single" links.
                            if (nFieldCount > _MaxArrayFieldCount)
                            {
                                int nBiasRow = cell.Row - 1;
                                int nBiasCol = cell.Column - 1;

                                object from = cell[row - nBiasRow, col - nBiasCol];
                                // The end row is the start row plus lDataCount - 1. For example,
                                // 10 data rows starting at worksheet row 2 end at row 11.
                                int toRowIndex = (row - nBiasRow) + (int)lDataCount - 1;
                                int toColIndex = (col + _MaxArrayFieldCount - nBiasCol) - 1;
                                object to = cell[toRowIndex, toColIndex];
                                if (dlgPopup.UseDataCount)
                                {
                                    cell.Range[from, to].FormulaArray = "=" + "ALDEDOR|Hist!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + lDataCount + "-" + strFields.ToString() + (char)39;
                                }
                                else
                                {
                                    cell.Range[from, to].FormulaArray = "=" + "ALDEDOR|Hist!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + sStartDate + "-" + sEndDate + "-" + lDataCount + "-" + strFields.ToString() + (char)39;
                                }

                                // These columns follow directly after the array block, and each
                                // data row gets its own link with the row offset.
                                for (int iFieldIndex = _MaxArrayFieldCount; iFieldIndex < nFieldCount; iFieldIndex++)
                                {
                                    HistFieldType type = dlgPopup.ResultHistFieldTypeList[iFieldIndex];
                                    string sFieldID = DAQEngineComm.Data.HistFieldMgr.instance.GetFieldExcelID(type);

                                    for (long iRow = 0; iRow < lDataCount; iRow++)
                                    {
                                        if (dlgPopup.UseDataCount)
                                        {
                                            cell[row + iRow, col + iFieldIndex] = "=" + "ALDEDOR|Hist!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + lDataCount + "-" + sFieldID + "-" + iRow + "-Single" + (char)39;
                                        }
                                        else
                                        {
                                            cell[row + iRow, col + iFieldIndex] = "=" + "ALDEDOR|Hist!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + sStartDate + "-" + sEndDate + "-" + lDataCount + "-" + sFieldID + "-" + iRow + "-Single" + (char)39;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // All fields fit, so one array covers lDataCount rows by
                                // nFieldCount columns.
                                int nBiasRow = cell.Row - 1;
                                int nBiasCol = cell.Column - 1;

                                object from = cell[row - nBiasRow, col - nBiasCol];
                                int toColIndex = cell.Column;
                                // Subtracting cell.Column and then letting the relative index add
                                // it back leaves worksheet column col + nFieldCount - 1. For
                                // example, 5 fields with col 1 end in column 5, and 10 rows from
                                // row 2 end in row 11.
                                object to = cell[row + lDataCount - 1 - nBiasRow, (col + nFieldCount) - toColIndex];
                                if (dlgPopup.UseDataCount)
                                {
                                    cell.Range[from, to].FormulaArray = "=" + "ALDEDOR|Hist!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + lDataCount + "-" + strFields.ToString() + (char)39;
                                }
                                else
                                {
                                    cell.Range[from, to].FormulaArray = "=" + "ALDEDOR|Hist!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + sStartDate + "-" + sEndDate + "-" + lDataCount + "-" + strFields.ToString() + (char)39;
                                }
                            }
                        }
                    }
                    else
                    {
                        // RTD mode writes one call per cell. Its topic string starts with "Hist-"
                        // followed by the same dash-joined parts as the DDE single-cell item,
                        // minus the "-Single" marker.
                        for (long iRow = 0; iRow < lDataCount; iRow++)
                        {
                            for (int iCol = 0; iCol < dlgPopup.ResultHistFieldTypeList.Count; iCol++)
                            {
                                HistFieldType type = dlgPopup.ResultHistFieldTypeList[iCol];
                                string sFieldID = HistFieldMgr.instance.GetFieldExcelID(type);
                                if (dlgPopup.UseDataCount)
                                {
                                    cell[row + iRow, col + iCol] = string.Format("=RTD(\"xqrtd.rtdserver\",,\"{0}\")", "Hist-" + item.Item2 + "-" + sExcelDataSource + "-" + lDataCount + "-" + sFieldID + "-" + iRow);
                                }
                                else
                                {
                                    cell[row + iRow, col + iCol] = string.Format("=RTD(\"xqrtd.rtdserver\",,\"{0}\")", "Hist-" + item.Item2 + "-" + sExcelDataSource + "-" + sStartDate + "-" + sEndDate + "-" + lDataCount + "-" + sFieldID + "-" + iRow);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
        }

        /// <summary>
        /// Writes K-bar data for one stock: a header row, then DataCount rows with one column per
        /// selected field. The target area is checked with CheckSpace_Formula first.
        /// </summary>
        private void KBarDataBtn_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            try
            {
                KBarDataForm dlgPopup = new KBarDataForm();

                if (dlgPopup.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }

                // Rows are the bar count plus one for the header. Columns are the selected fields.
                if (CheckSpace_Formula(dlgPopup.DataCount + 1, dlgPopup.ResultQuoteFieldIDList.Count) == false)
                {
                    return;
                }

                Range cell = GlobalData.ThisApp.Application.ActiveCell;

                int nRowStart = 1;
                int nColStart = 1;
                int row = nRowStart;
                int col = nColStart;

                string sExcelDataSource = dlgPopup.SelectFreq.ExcelName;
                int nBarCount = dlgPopup.DataCount;

                // The space check runs before this test, so a null selection can still have
                // triggered the overwrite prompt.
                Tuple<string, string> item = dlgPopup.ResultDataStockNO;
                if (item == null)
                {
                    return;
                }

                // As in the history block, the first header cell holds the stock label, and the
                // remaining headers are the raw field IDs rather than display names.
                cell[row, col] = item.Item1 + "(" + item.Item2 + ")";

                int nFieldCount = dlgPopup.ResultQuoteFieldIDList.Count;
                for (int iFieldIndex = 1; iFieldIndex < nFieldCount; iFieldIndex++)
                {
                    cell[row, col + iFieldIndex] = dlgPopup.ResultQuoteFieldIDList[iFieldIndex];
                }
                row++;

                if (dlgPopup.UseDDE == true)
                {
                    if (dlgPopup.UseSingleFormulaOnCell == true)
                    {
                        // Single-cell DDE links here identify a value by row and column index
                        // (iRow, iCol) instead of by field ID.
                        for (long iRow = 0; iRow < nBarCount; iRow++)
                        {
                            for (int iCol = 0; iCol < dlgPopup.ResultQuoteFieldIDList.Count; iCol++)
                            {
                                cell[row + iRow, col + iCol] = "=" + "ALDEDOR|Kline!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + nBarCount + "-" + iRow + "-" + iCol + (char)39;
                            }
                        }
                    }
                    else
                    {
                        // One array formula covers the whole bar block. It names only the stock,
                        // frequency and bar count, not the fields.
                        int nBiasRow = cell.Row - 1;
                        int nBiasCol = cell.Column - 1;

                        object from = cell[row - nBiasRow, col - nBiasCol];
                        int toColIndex = cell.Column;
                        // One array formula covers nBarCount rows by nFieldCount columns,
                        // computed with the same bias arithmetic as the history path.
                        object to = cell[row + nBarCount - 1 - nBiasRow, (col + nFieldCount) - toColIndex];
                        cell.Range[from, to].FormulaArray = "=" + "ALDEDOR|Kline!" + (char)39 + item.Item2 + "-" + sExcelDataSource + "-" + nBarCount + (char)39;
                    }
                }
                else
                {
                    for (long iRow = 0; iRow < nBarCount; iRow++)
                    {
                        for (int iCol = 0; iCol < dlgPopup.ResultQuoteFieldIDList.Count; iCol++)
                        {
                            // The RTD topic starts with "KLine-" and addresses each cell by row
                            // and column index, like the DDE single-cell links.
                            cell[row + iRow, col + iCol] = string.Format("=RTD(\"xqrtd.rtdserver\",,\"{0}\")", "KLine-" + item.Item2 + "-" + sExcelDataSource + "-" + nBarCount + "-" + iRow + "-" + iCol);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
        }

        /// <summary>
        /// Writes one two-column array block per selected industry detail: a date column plus a
        /// value column, side by side for each detail item. No free-space check is made before
        /// writing.
        /// </summary>
        private void IndustryBtn_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            try
            {
                IndustryForm dlgPopup = new IndustryForm();

                if (dlgPopup.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }

                Range cell = GlobalData.ThisApp.Application.ActiveCell;

                // Data starts at row 2 because the header is written directly into row 1 in the
                // loop below.
                int nRowStart = 2;
                int nColStart = 1;
                int row = nRowStart;
                int col = nColStart;

                string sExcelDataSource = dlgPopup.SelectFreq.ExcelName;
                string sStartDate = dlgPopup.StartDate.ToString(@"yyyyMMdd");
                string sEndDate = dlgPopup.EndDate.ToString(@"yyyyMMdd");
                long lDataCount = dlgPopup.DataCount;
                // As in the history handler, a date range is converted into a row count and
                // possibly adjusted date strings.
                if (!dlgPopup.UseDataCount)
                {
                    DateTimeCalculate(dlgPopup.SelectFreq.Type, dlgPopup.StartDate, dlgPopup.EndDate,
                                        out lDataCount, out sStartDate, out sEndDate);
                }

                // Appended after a "|" to every industry formula.
                const int sIndID = 134;
                // Width of each detail's block, used as the step in iIndex * 2 and in the
                // end-column computation.
                int nDataColCount = 2;

                // Detail iIndex occupies columns col + 2 * iIndex and the one after it, so details
                // are laid out left to right without gaps.
                for (int iIndex = 0; iIndex < dlgPopup.ResultDataDetailList.Count; iIndex++)
                {
                    // The left header combines a fixed label with the frequency's display name.
                    // The right header is the detail's Item2 text.
                    cell[1, col + iIndex * 2] = "日期(" + dlgPopup.SelectFreq.Name + ")";
                    cell[1, col + iIndex * 2 + 1] = dlgPopup.ResultDataDetailList[iIndex].Item2;

                    // Bias cancels the active cell's offset, so the block lands in worksheet rows
                    // 2 to lDataCount + 1. For example, detail 1 with col 1 covers worksheet
                    // columns 3 to 4.
                    int nBiasRow = cell.Row - 1;
                    int nBiasCol = cell.Column - 1;

                    object from = cell[row - nBiasRow, col + iIndex * 2 - nBiasCol];
                    int toColIndex = cell.Column;
                    object to = cell[row + lDataCount - 1 - nBiasRow, (col + iIndex * 2 + nDataColCount) - toColIndex];

                    string subFuncID = dlgPopup.ResultDataDetailList[iIndex].Item1;
                    // Both formula forms carry the detail ID (Item1) followed by "|" and sIndID.
                    // The date-range form also carries both dates after the count.
                    if (dlgPopup.UseDataCount)
                    {
                        cell.Range[from, to].FormulaArray = "=ALDEDOR|MacroIndustry!" + (char)39 + sExcelDataSource + "-" + lDataCount + "-" + subFuncID + "|" + sIndID + (char)39;
                    }
                    else
                    {
                        cell.Range[from, to].FormulaArray = "=ALDEDOR|MacroIndustry!" + (char)39 + sExcelDataSource + "-" + lDataCount + "-" + sStartDate + "-" + sEndDate + "-" + subFuncID + "|" + sIndID + (char)39;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex, "");
            }
        }

        /// <summary>
        /// Derives an inclusive period count between two dates for the given frequency and returns
        /// the date strings to put into formulas. Real-time, 1-minute, 5-minute and any other
        /// unlisted frequency leave the count at 1 and the dates unchanged.
        /// </summary>
        private void DateTimeCalculate(FrequencyType eType, DateTime dtStartDate, DateTime dtEndDate, out long lCount
                                       , out string sExcelStarDate, out string sExcelEndDate)
        {
            // These defaults are what callers receive for the frequencies that break out without
            // calculating.
            lCount = 1;
            sExcelStarDate = dtStartDate.ToString(@"yyyyMMdd");
            sExcelEndDate = dtEndDate.ToString(@"yyyyMMdd");

            switch (eType)
            {
                case FrequencyType.eRealTime:
                    break;
                case FrequencyType.eMin1:
                    break;
                case FrequencyType.eMin5:
                    break;

                case FrequencyType.eDay:
                    {
                        // Counts calendar days inclusively. A start and end ten days apart give 10
                        // + 1 = 11 rows, and equal dates give 1.
                        lCount = (Microsoft.VisualBasic.DateAndTime.DateDiff(Microsoft.VisualBasic.DateInterval.Day,
                                    dtStartDate.Date, dtEndDate.Date,
                                    Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.Jan1) + 1);
                    }
                    break;

                case FrequencyType.eWeek:
                    {
                        // The Weekday interval counts whole seven-day spans. Dates 19 days apart
                        // give 2 + 1 = 3 rows.
                        lCount = (Microsoft.VisualBasic.DateAndTime.DateDiff(Microsoft.VisualBasic.DateInterval.Weekday,
                                   dtStartDate.Date, dtEndDate.Date,
                                    Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.Jan1) + 1);
                    }
                    break;

                case FrequencyType.eMonth:
                    {
                        // Both ends are moved to the first of their month so the count depends
                        // only on the months. A start in month 1 and an end in month 3 of the same
                        // year give 2 + 1 = 3.
                        DateTime dateDataStart = new DateTime(dtStartDate.Date.Year, dtStartDate.Date.Month, 1);
                        DateTime dateDataEnd = new DateTime(dtEndDate.Date.Year, dtEndDate.Date.Month, 1);
                        lCount = (Microsoft.VisualBasic.DateAndTime.DateDiff(Microsoft.VisualBasic.DateInterval.Month,
                            dateDataStart, dateDataEnd,
                            Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.Jan1) + 1);

                        // The snapped month starts replace the caller's date strings, so monthly
                        // formulas always carry first-of-month dates.
                        sExcelStarDate = dateDataStart.ToString(@"yyyyMMdd");
                        sExcelEndDate = dateDataEnd.ToString(@"yyyyMMdd");
                    }
                    break;

                case FrequencyType.eQuarter:
                    {
                        // The Quarter interval counts quarter boundaries crossed. A start in
                        // February and an end in August of the same year go from Q1 to Q3, giving
                        // 2 + 1 = 3.
                        lCount = (Microsoft.VisualBasic.DateAndTime.DateDiff(Microsoft.VisualBasic.DateInterval.Quarter,
                            dtStartDate.Date, dtEndDate.Date,
                            Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.Jan1) + 1);
                    }
                    break;

                case FrequencyType.eHalfYear:
                    {
                        // Each half-year is numbered as year * 2 plus 0 for months 1 to 6 or 1 for
                        // months 7 to 12. Month 3 of year Y and month 9 of year Y + 1 give (2Y +
                        // 3) - 2Y + 1 = 4.
                        lCount = ((dtEndDate.Date.Year * 2 + (dtEndDate.Date.Month - 1) / 6)
                            - (dtStartDate.Date.Year * 2 + (dtStartDate.Date.Month - 1) / 6) + 1);
                    }
                    break;

                case FrequencyType.eYear:
                    {
                        // Only the years of these two dates affect the Year difference, so the
                        // count is end year minus start year plus 1.
                        DateTime dateStart = new DateTime(dtStartDate.Date.Year, 1, 1);
                        DateTime dateEnd = new DateTime(dtEndDate.Date.Year, 12, DateTime.DaysInMonth(dtEndDate.Date.Year, dtEndDate.Date.Month));
                        lCount = (Microsoft.VisualBasic.DateAndTime.DateDiff(Microsoft.VisualBasic.DateInterval.Year,
                                    dateStart, dateEnd,
                                    Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.Jan1) + 1);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Scans nRows by nCols from the active cell, row by row. The first non-empty cell triggers
        /// a single Yes/No overwrite prompt, and No returns false. After Yes, the scan continues,
        /// but any non-empty cell belonging to an array formula shows a message and returns false.
        /// An empty area returns true with no prompt.
        /// </summary>
        private bool CheckSpace_Formula(long nRows, long nCols)
        {
            try
            {
                Range cell = GlobalData.ThisApp.Application.ActiveCell;

                // The prompt is shown at most once per call. After the user accepts, later
                // occupied cells are only checked for array membership.
                bool bAllowOverlapping = false;
                for (long nRowIndex = 1; nRowIndex <= nRows; nRowIndex++)
                {
                    for (long nColIndex = 1; nColIndex <= nCols; nColIndex++)
                    {
                        dynamic oRange = cell[nRowIndex, nColIndex];
                        if (oRange.Value2 != null)
                        {
                            if (!bAllowOverlapping)
                            {
                                if (System.Windows.Forms.MessageBox.Show("空白空間不足，是否要覆蓋舊有資料？", "警告:空白空間不足",
                                    System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                                {
                                    bAllowOverlapping = true;
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            // Array-formula cells cannot be partly overwritten, so one of them
                            // anywhere in the area rejects it even after the user allowed
                            // overwriting.
                            if (oRange.HasArray())
                            {
                                System.Windows.Forms.MessageBox.Show("目前選定覆蓋的區域中含有不可修改的欄位,請另選一塊合法區域重新設定");
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception during the scan is logged, and the method still reports the space
                // as usable.
                GlobalData.LogException(ex, "");
            }
            return true;
        }

        /// <summary>
        /// Returns false as soon as any cell in the nRows by nCols block, counted from the given
        /// range's top-left cell, holds a value, without asking the user. It scans column by
        /// column.
        /// </summary>
        private bool CheckSpace_AnyValue(Range cell, long nRows, long nCols)
        {
            try
            {
                for (long nColIndex = 1; nColIndex <= nCols; nColIndex++)
                {
                    for (long nRowIndex = 1; nRowIndex <= nRows; nRowIndex++)
                    {
                        dynamic oRange = cell[nRowIndex, nColIndex];
                        if (oRange.Value2 != null)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As with CheckSpace_Formula, a failure while reading cells is logged and the area
                // is treated as free.
                GlobalData.LogException(ex, "");
            }
            return true;
        }

        /// <summary>
        /// Builds the sheet name "name(ID)". It adds a "&lt;n&gt;" suffix when sheets already carry
        /// the same ID in parentheses, fits the result within _MaxSheetNameLength by shortening the
        /// stock name, and finally replaces characters Excel rejects in sheet names.
        /// </summary>
        private string AdjustSheetName(string sStockName, string sStockID)
        {
            string sAdjustSheetName = sStockName + "(" + sStockID + ")";
            string sInvalidInputField = System.Text.RegularExpressions.Regex.Replace(sStockID, @"[:/?*\[\]]", " ");  //使用空白字元替換掉非法字元
            try
            {
                int nIndex = 1;
                // For every existing sheet, the text inside its last pair of parentheses is
                // compared with the cleaned ID. nIndex starts at 1 and rises by one per match.
                foreach (_Worksheet item in GlobalData.ThisApp.Application.Worksheets)
                {
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\((.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    System.Text.RegularExpressions.Match m = r.Match(item.Name);
                    string sStockID2 = "";
                    // The loop keeps overwriting sStockID2, so only the last parenthesized group
                    // counts. This lets a "(ID)<2>" name still match on ID.
                    while (m.Success)
                    {
                        sStockID2 = m.Groups[1].Value;
                        m = m.NextMatch();
                    }
                    if (sInvalidInputField.Equals(sStockID2))
                    {
                        nIndex++;
                    }
                }
                // One existing sheet with the ID gives nIndex 2 and the suffix "<2>". Two give
                // "<3>".
                if (nIndex >= 2)
                {
                    sAdjustSheetName = string.Format("{0}<{1}>", sAdjustSheetName, nIndex);
                }

                //處理字串長度
                int nAdjustCnt = sAdjustSheetName.Length - _MaxSheetNameLength;
                // A name of exactly the limit also takes this branch. The stock name is cut by the
                // excess plus 3 and "..." is appended. For example, a 30-character name, a
                // 4-character ID and no suffix give length 36, excess 5, 22 characters kept, and
                // 22 + 3 + 6 = 31.
                if (nAdjustCnt >= 0)
                {
                    // The length check already counted the "<n>" suffix, so the shortened name
                    // still fits once the suffix is added back below.
                    int nStockNameLength = sStockName.Length - nAdjustCnt - 3;
                    if (nStockNameLength >= 0)
                    {
                        string sStockName2 = sStockName.Substring(0, nStockNameLength) + "...";
                        if (nIndex >= 2)
                        {
                            sAdjustSheetName = string.Format("{0}({1})<{2}>", sStockName2, sStockID, nIndex);
                        }
                        else
                        {
                            sAdjustSheetName = sStockName2 + "(" + sStockID + ")";
                        }

                    }
                    else if (nIndex >= 2)
                    {
                        // The stock name is too short to absorb the excess, so it is dropped and
                        // only the ID and suffix remain.
                        sAdjustSheetName = string.Format("({0})<{1}>", sStockID, nIndex);
                    }
                    else
                    {
                        // Same fallback without a suffix: only the parenthesized ID is kept.
                        sAdjustSheetName = "(" + sStockID + ")";
                    }
                }

                //使用空白字元替換掉非法字元
                sAdjustSheetName = System.Text.RegularExpressions.Regex.Replace(sAdjustSheetName, @"[:/?*\[\]]", " ");
            }
            catch (Exception ex)
            {
                // A failure is logged, and whatever name was built up to that point is returned.
                GlobalData.LogException(ex, "");
            }
            return sAdjustSheetName;
        }

        /// <summary>
        /// The ribbon factory comes from the add-in's Globals, as VSTO ribbons require, and
        /// InitializeComponent then creates and wires the controls.
        /// </summary>
        public RibbonControl()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases designer components only on explicit disposal, then lets the base ribbon
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. The tab uses an Office control ID, so the group with its four
        /// buttons is placed on Excel's built-in add-ins tab rather than a new tab, and each
        /// button's Click is wired to its handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.tab1 = this.Factory.CreateRibbonTab();
            this.RibbonGroupName = this.Factory.CreateRibbonGroup();
            this.QuoteBtn = this.Factory.CreateRibbonButton();
            this.KBarDataBtn = this.Factory.CreateRibbonButton();
            this.HistoryDataBtn = this.Factory.CreateRibbonButton();
            this.IndustryBtn = this.Factory.CreateRibbonButton();
            this.tab1.SuspendLayout();
            this.RibbonGroupName.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab1
            // 
            this.tab1.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tab1.Groups.Add(this.RibbonGroupName);
            this.tab1.Label = "TabAddIns";
            this.tab1.Name = "tab1";
            // 
            // RibbonGroupName
            // 
            this.RibbonGroupName.Items.Add(this.QuoteBtn);
            this.RibbonGroupName.Items.Add(this.KBarDataBtn);
            this.RibbonGroupName.Items.Add(this.HistoryDataBtn);
            this.RibbonGroupName.Items.Add(this.IndustryBtn);
            this.RibbonGroupName.Label = "ALDEDOR";
            this.RibbonGroupName.Name = "RibbonGroupName";
            // 
            // QuoteBtn
            // 
            this.QuoteBtn.Label = "報價精靈";
            this.QuoteBtn.Name = "QuoteBtn";
            this.QuoteBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.QuoteBtn_Click);
            // 
            // KBarDataBtn
            // 
            this.KBarDataBtn.Label = "K線資料";
            this.KBarDataBtn.Name = "KBarDataBtn";
            this.KBarDataBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.KBarDataBtn_Click);
            // 
            // HistoryDataBtn
            // 
            this.HistoryDataBtn.Label = "歷史資料";
            this.HistoryDataBtn.Name = "HistoryDataBtn";
            this.HistoryDataBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.HistoryDataBtn_Click);
            // 
            // IndustryBtn
            // 
            this.IndustryBtn.Label = "宏觀行業";
            this.IndustryBtn.Name = "IndustryBtn";
            this.IndustryBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.IndustryBtn_Click);
            // 
            // RibbonControl
            // 
            this.Name = "RibbonControl";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.tab1);
            this.Close += new System.EventHandler(this.RibbonControl_Close);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.RibbonControl_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.RibbonGroupName.ResumeLayout(false);
            this.RibbonGroupName.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
