// Stand-in for the spreadsheet's object model (Application, workbooks, worksheets, ranges) as the
// add-in uses it. Cells are kept in memory; a formula is stored as its text (nothing is
// calculated), so Value2 of a formula cell is the formula.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A block of cells; Row/Column are the 1-based sheet position of its top-left cell.</summary>
    public interface Range
    {
        _Worksheet Worksheet { get; }
        int Row { get; }
        int Column { get; }
        object Value2 { get; set; }
        string Formula { get; }
        object FormulaArray { get; set; }
        bool HasArray();
        /// <summary>Cell at (row, col) counted from this range's top-left cell, 1-based.</summary>
        object this[object row, object col] { get; set; }
        /// <summary>Range[cell1, cell2]: the block spanned by two cells.</summary>
        RangeSpan Range { get; }
    }

    public interface _Worksheet
    {
        string Name { get; set; }
        int Index { get; }
        Range Cells { get; }
    }

    public class RangeSpan
    {
        private readonly CellRange m_Owner;
        internal RangeSpan(CellRange owner) { m_Owner = owner; }

        public Range this[object cell1, object cell2]
        {
            get
            {
                Range a = (Range)cell1, b = (Range)cell2;
                return new CellRange(m_Owner.Sheet, Math.Min(a.Row, b.Row), Math.Min(a.Column, b.Column),
                    Math.Max(a.Row, b.Row), Math.Max(a.Column, b.Column));
            }
        }
    }

    /// <summary>One stored cell.</summary>
    public class Cell
    {
        public object Value;
        public string Formula;
        public bool InArray;
    }

    public class CellRange : Range
    {
        internal readonly Worksheet Sheet;
        private readonly int m_nRow, m_nCol, m_nLastRow, m_nLastCol;

        internal CellRange(Worksheet sheet, int nRow, int nCol, int nLastRow, int nLastCol)
        {
            Sheet = sheet;
            m_nRow = nRow; m_nCol = nCol; m_nLastRow = nLastRow; m_nLastCol = nLastCol;
        }

        public _Worksheet Worksheet { get { return Sheet; } }
        public int Row { get { return m_nRow; } }
        public int Column { get { return m_nCol; } }
        public RangeSpan Range { get { return new RangeSpan(this); } }

        /// <summary>
        /// Reads and writes only the top-left cell, even for a block; Excel returns a
        /// two-dimensional array for a multi-cell range and fills every cell on a single-value
        /// write.
        /// </summary>
        public object Value2
        {
            get
            {
                Cell c = Sheet.GetCell(m_nRow, m_nCol);
                return c == null ? null : c.Value;
            }
            set { Sheet.SetCell(m_nRow, m_nCol, value, false); }
        }

        public string Formula
        {
            get
            {
                Cell c = Sheet.GetCell(m_nRow, m_nCol);
                return c == null ? "" : c.Formula ?? Convert.ToString(c.Value);
            }
        }

        public bool HasArray()
        {
            Cell c = Sheet.GetCell(m_nRow, m_nCol);
            return c != null && c.InArray;
        }

        /// <summary>Writes one array formula into every cell of the block.</summary>
        public object FormulaArray
        {
            get { return Formula; }
            set
            {
                for (int r = m_nRow; r <= m_nLastRow; r++)
                    for (int c = m_nCol; c <= m_nLastCol; c++)
                        Sheet.SetCell(r, c, value, true);
            }
        }

        public object this[object row, object col]
        {
            get
            {
                int r = m_nRow + Convert.ToInt32(row) - 1, c = m_nCol + Convert.ToInt32(col) - 1;
                return new CellRange(Sheet, r, c, r, c);
            }
            set
            {
                Sheet.SetCell(m_nRow + Convert.ToInt32(row) - 1, m_nCol + Convert.ToInt32(col) - 1, value, false);
            }
        }
    }

    public class Worksheet : _Worksheet
    {
        private readonly Sheets m_Sheets;
        private readonly Dictionary<Tuple<int, int>, Cell> m_Cells = new Dictionary<Tuple<int, int>, Cell>();

        internal Worksheet(Sheets sheets, string sName)
        {
            m_Sheets = sheets;
            Name = sName;
        }

        public string Name { get; set; }
        public int Index { get { return m_Sheets.IndexOf(this); } }
        public Range Cells { get { return new CellRange(this, 1, 1, 1, 1); } }

        public Cell GetCell(int nRow, int nCol)
        {
            Cell c;
            m_Cells.TryGetValue(Tuple.Create(nRow, nCol), out c);
            return c;
        }

        internal void SetCell(int nRow, int nCol, object value, bool bArray)
        {
            if (value == null)
            {
                m_Cells.Remove(Tuple.Create(nRow, nCol));
                return;
            }
            string s = value as string;
            bool bFormula = s != null && s.StartsWith("=");
            m_Cells[Tuple.Create(nRow, nCol)] = new Cell { Value = value, Formula = bFormula ? s : null, InArray = bArray };
        }

        /// <summary>The used cells, row by row: (row, column, cell).</summary>
        public IEnumerable<Tuple<int, int, Cell>> UsedCells()
        {
            return m_Cells.OrderBy(kv => kv.Key.Item1).ThenBy(kv => kv.Key.Item2)
                .Select(kv => Tuple.Create(kv.Key.Item1, kv.Key.Item2, kv.Value));
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly List<Worksheet> m_List = new List<Worksheet>();

        public int Count { get { return m_List.Count; } }
        public _Worksheet this[int nIndex] { get { return m_List[nIndex - 1]; } }

        internal int IndexOf(Worksheet sheet) { return m_List.IndexOf(sheet) + 1; }

        /// <summary>Adds a sheet before Before, or after After, or at the end.</summary>
        public _Worksheet Add(object Before, object After, object Count, object Type)
        {
            // Count and Type are ignored and ActiveSheet stays unchanged; Excel adds Count sheets,
            // activates the new one and, given neither Before nor After, inserts before the active
            // sheet.
            Worksheet sheet = new Worksheet(this, "Sheet" + (m_List.Count + 1));
            if (Before is Worksheet)
                m_List.Insert(m_List.IndexOf((Worksheet)Before), sheet);
            else if (After is Worksheet)
                m_List.Insert(m_List.IndexOf((Worksheet)After) + 1, sheet);
            else
                m_List.Add(sheet);
            return sheet;
        }

        public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }
    }

    public class Workbook
    {
        public Workbook()
        {
            Worksheets = new Sheets();
            ActiveSheet = Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        public Sheets Worksheets { get; private set; }
        public _Worksheet ActiveSheet { get; set; }
    }

    public class Application
    {
        public Application()
        {
            ActiveWorkbook = new Workbook();
            ActiveCell = ActiveWorkbook.ActiveSheet.Cells;
        }

        public Workbook ActiveWorkbook { get; private set; }
        public Sheets Worksheets { get { return ActiveWorkbook.Worksheets; } }
        public _Worksheet ActiveSheet { get { return ActiveWorkbook.ActiveSheet; } }

        /// <summary>The selected cell (A1 of the active sheet unless the host selects another).</summary>
        public Range ActiveCell { get; set; }
    }
}
