/*
 * Accepts a symbol ID only when splitting it on '.' gives exactly two parts and the second part is
 * one of the exchange codes listed in GlobalData.AuthorizedExchName.
 */
using System.Linq;

namespace XQEngineExcelAddIn
{
    internal class ExchFilter
    {
        public static bool CheckSymbolValid(string sSymbolID)
        {
            var lst_str = sSymbolID.Split('.');
            if (lst_str.Length != 2)
                return false;

            return CheckExchNameValid(lst_str[1]);
        }
        static bool CheckExchNameValid(string sExchName)
        {
            return GlobalData.AuthorizedExchName.Contains(sExchName);
        }
    }
}
