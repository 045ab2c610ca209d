namespace BrideMex.Common.ExportImport
{
    /// <summary>
    /// One line of the import report: the item imported and what became of it.
    /// </summary>
    public class XQFilterStockImportResult
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Result { get; set; }
    }
}
