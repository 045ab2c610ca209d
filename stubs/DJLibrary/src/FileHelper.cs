// Stands in for DJLibrary.Utility.FileHelper of the maker's utility library (not served).
using System.IO;

namespace DJLibrary.Utility
{
    public static class FileHelper
    {
        /// <summary>Creates the folder that the given file path lies in, when it is missing.</summary>
        public static void EnsureFolderExists(string fileName)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
        }
    }
}
