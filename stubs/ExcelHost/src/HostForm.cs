// Stand-in for the spreadsheet program that hosts the add-in: it loads the add-in (ThisAddIn)
// into an in-memory workbook, shows the ribbon's buttons and, after each button, the cells the
// add-in wrote, one tab per worksheet.
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using XQEngineExcelAddIn;

namespace ExcelHost
{
    class HostForm : Form
    {
        private readonly Microsoft.Office.Interop.Excel.Application m_App = new Microsoft.Office.Interop.Excel.Application();
        private readonly ThisAddIn m_AddIn;
        private readonly RibbonBase[] m_Ribbons;
        private readonly TabControl m_Sheets = new TabControl { Dock = DockStyle.Fill };

        public HostForm()
        {
            Text = "Workbook";
            Width = 900;
            Height = 600;

            m_AddIn = new ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(), m_App);
            m_AddIn.Startup();
            m_Ribbons = m_AddIn.CreateRibbonObjects();

            FlowLayoutPanel ribbonBar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 40 };
            foreach (RibbonTab tab in m_Ribbons.SelectMany(r => r.Tabs))
            {
                foreach (RibbonGroup group in tab.Groups)
                {
                    ribbonBar.Controls.Add(new Label { Text = group.Label, AutoSize = true, Padding = new Padding(0, 8, 0, 0) });
                    foreach (RibbonButton button in group.Items.OfType<RibbonButton>())
                    {
                        Button b = new Button { Text = button.Label, AutoSize = true };
                        RibbonButton target = button;
                        b.Click += (s, e) => { target.PerformClick(); ShowCells(); };
                        ribbonBar.Controls.Add(b);
                    }
                }
            }
            Controls.Add(m_Sheets);
            Controls.Add(ribbonBar);

            Load += (s, e) => { foreach (RibbonBase r in m_Ribbons) r.OnLoad(); ShowCells(); };
            FormClosed += (s, e) => { foreach (RibbonBase r in m_Ribbons) r.OnClose(); m_AddIn.Shutdown(); };
        }

        private void ShowCells()
        {
            m_Sheets.TabPages.Clear();
            foreach (Worksheet sheet in m_App.Worksheets)
            {
                DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
                var cells = sheet.UsedCells().ToList();
                int nRows = cells.Count == 0 ? 1 : cells.Max(c => c.Item1);
                int nCols = cells.Count == 0 ? 1 : cells.Max(c => c.Item2);
                for (int c = 1; c <= nCols; c++)
                    grid.Columns.Add("C" + c, ColumnName(c));
                for (int r = 1; r <= nRows; r++)
                    grid.Rows.Add();
                foreach (var cell in cells)
                    grid.Rows[cell.Item1 - 1].Cells[cell.Item2 - 1].Value = cell.Item3.Value;
                TabPage page = new TabPage(sheet.Name);
                page.Controls.Add(grid);
                m_Sheets.TabPages.Add(page);
            }
        }

        static string ColumnName(int nCol)
        {
            string s = "";
            for (; nCol > 0; nCol = (nCol - 1) / 26)
                s = (char)('A' + (nCol - 1) % 26) + s;
            return s;
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.Run(new HostForm());
            // The spreadsheet ends its process when it closes, whatever threads the add-in left running.
            Environment.Exit(0);
        }
    }
}
