/*
 * Holds the inputs and result flags for one encrypted script import: a title, a key, a parent
 * handle, and flags for user check, cancel, stop and duplicate checking.
 */
using System;

namespace BrideMex.Common.ExportImport
{
    public class XQScriptEncryptSetting  
    {
        public string Title { get; set; } = string.Empty;

        public string EncryptKey { get; set; } = string.Empty;

        public IntPtr Parent { get; set; } = IntPtr.Zero;

        public bool UserCheck { get; set; } = false;

        public bool UserCancel { get; set; } = false;

        public bool StopImport { get; set; } = false;

        public bool CheckDuplicate { get; set; } = false;
    }
}
