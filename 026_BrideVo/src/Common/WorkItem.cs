/*
 * Carries one unit of work: the owning GlobalConfig, which supplies the app and user IDs, its
 * directories, the reference files, and a TaskCompletionSource that reports the finished item.
 */
using System.Threading.Tasks;
using BrideVo.Common.Process;
using BrideVo.Util;

namespace BrideVo.Common
{
    public class WorkItem
    {
        public GlobalConfig Owner { get; set; }

        public string AppId
        {
            // Reads through Owner, so Owner must be set before AppId or UserId is used.
            get { return Owner.AppID; }
        }

        public string UserId
        {
            get { return Owner.UserID; }
        }

        public string UniformResourceIdentifier { get; set; }

        public string WorkingDirectory { get; set; }

        public string BinDirectory { get; set; }

        public string OutputDirectory
        {
            // Expects BinDirectory to end with a separator: "C:\bin\" gives "C:\bin\DLL\".
            get { return BinDirectory + "DLL" + System.IO.Path.DirectorySeparatorChar; }
        }

        public string DataDirectory { get; set; }

        public string TempDirectory { get; set; }

        public TaskCompletionSource<WorkItem> Tcs { get; set; }

        public CompileResources ReferenceFiles { get; set; } = new CompileResources();

        internal WorkItem() { }
    }
}
