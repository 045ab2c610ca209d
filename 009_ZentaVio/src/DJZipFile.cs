using System;
using System.IO;
using Ionic.Zip;

namespace ZentaVio
{
    /// <summary>
    /// 压档
    /// </summary>
    public class DJZipFile
    {        
        /// <summary>
        /// 取得要压档的
        /// </summary>
        /// <param name="fileName"></param>
        public byte[] GetZipStream(string fileName)
        {
            byte[] bytes = new byte[0];
            try
            {
                //创建临时文件名 
                string tmp_bootBakFileName = Path.GetTempFileName() + ".zip";                
                Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(tmp_bootBakFileName);
                TextWriter tmpLogWriter = new StringWriter();
                zip.AddItem(fileName);
                zip.Save();
                zip.Dispose();
                // 读资料出来
                FileStream fStream = new FileStream(tmp_bootBakFileName, FileMode.Open, FileAccess.Read);
                bytes = new byte[fStream.Length];
                fStream.Read(bytes, 0, (int)fStream.Length);
                fStream.Dispose();
                File.Delete(tmp_bootBakFileName);
            }
            catch (Exception)
            {
            }
            return bytes;
        }
        /// <summary>
        /// 解开档案并且强制解开
        /// </summary>
        /// <param name="zipFileName"></param>
        /// <param name="targetPath"></param>
        public void ExtractAllForce(string zipFileName, string targetPath)
        {
            Ionic.Zip.ZipFile zipFile = new Ionic.Zip.ZipFile(zipFileName);
            foreach (Ionic.Zip.ZipEntry entry in zipFile)
            {
                // Entries whose resolved path falls outside the target folder are skipped.
                if (!IsInsideFolder(targetPath, entry.FileName))
                {
                    continue;
                }
                // The target path is joined by plain concatenation, so targetPath must end with a
                // separator.
                string extractFile = targetPath + entry.FileName;
                if (File.Exists(extractFile))
                {
                    File.Delete(extractFile);
                }
                // Extract() is given no target, so where the entry lands is decided by the
                // library, not by targetPath.
                entry.Extract();
            }
        }
        /// <summary>
        /// 检查压缩项目名称是否位于目标目录之内
        /// </summary>
        /// <param name="baseFolder"></param>
        /// <param name="entryName"></param>
        /// <returns></returns>
        private static bool IsInsideFolder(string baseFolder, string entryName)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // A trailing separator prevents a sibling folder such as "C:\out2" from matching the
            // prefix "C:\out".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(Path.Combine(root, entryName));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
