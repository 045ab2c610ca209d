using System.Drawing;
using System.Globalization;
using System.Resources;

namespace XQEngineExcelAddIn.Properties
{
    /// <summary>
    /// The add-in's messages (Resources.resx) and button images (ResourcesFile/*.png, embedded).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("XQEngineExcelAddIn.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        private static Bitmap GetImage(string sName)
        {
            using (var stream = GlobalData.GetResourceStream(sName + ".png"))
            {
                return stream == null ? null : new Bitmap(stream);
            }
        }

        internal static string NoDDEAuth { get { return ResourceManager.GetString("NoDDEAuth", Culture); } }
        internal static string DataLengthError { get { return ResourceManager.GetString("DataLengthError", Culture); } }
        internal static string SearchResultAll { get { return ResourceManager.GetString("SearchResultAll", Culture); } }
        internal static string SearchResultHint { get { return ResourceManager.GetString("SearchResultHint", Culture); } }
        internal static string SymbolList { get { return ResourceManager.GetString("SymbolList", Culture); } }
        internal static string SearchingHint { get { return ResourceManager.GetString("SearchingHint", Culture); } }
        internal static string QuoteNotUniqueSymbol { get { return ResourceManager.GetString("QuoteNotUniqueSymbol", Culture); } }
        internal static string QuoteNoSymbol { get { return ResourceManager.GetString("QuoteNoSymbol", Culture); } }
        internal static string QuoteSymbolAlreadyExist1 { get { return ResourceManager.GetString("QuoteSymbolAlreadyExist1", Culture); } }
        internal static string QuoteSymbolAlreadyExist2 { get { return ResourceManager.GetString("QuoteSymbolAlreadyExist2", Culture); } }
        internal static string NoColumn { get { return ResourceManager.GetString("NoColumn", Culture); } }
        internal static string NoSymbol { get { return ResourceManager.GetString("NoSymbol", Culture); } }

        internal static Bitmap Img_Add { get { return GetImage("Img_Add"); } }
        internal static Bitmap Img_ArrowDown { get { return GetImage("Img_ArrowDown"); } }
        internal static Bitmap Img_ArrowLeft { get { return GetImage("Img_ArrowLeft"); } }
        internal static Bitmap Img_ArrowUp { get { return GetImage("Img_ArrowUp"); } }
        internal static Bitmap Img_Delete { get { return GetImage("Img_Delete"); } }
        internal static Bitmap Img_Find { get { return GetImage("Img_Find"); } }
        internal static Bitmap Img_FindSymbol { get { return GetImage("Img_FindSymbol"); } }
        internal static Bitmap Img_Sort { get { return GetImage("Img_Sort"); } }
    }
}
