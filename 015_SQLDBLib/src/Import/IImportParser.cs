/*
 * Declares an import parser contract: setup, per-line conversion to value arrays, completion with
 * record count.
 */
namespace SQLDBLib.Import
{
    public interface IImportParser
    {
        void PreParse(string strScriptID, string strDBName, string strFileName);
        void PostParse(int nRecords);
        object[] ParseLine(string strLine);
    }
}
