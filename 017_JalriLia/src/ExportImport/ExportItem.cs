/*
 * Holds three string lists, for scripts, filter stocks and symbol lists, each starting empty.
 */
using System.Collections.Generic;

namespace JalriLia.ExportImport
{
    public class ExportItem
    {
        public List<string> ExportScripts { get; set; } = new List<string>();
        public List<string> ExportFilterStocks { get; set; } = new List<string>();
        public List<string> ExportSymbolLists { get; set; } = new List<string>();
    }
}
