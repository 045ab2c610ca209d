namespace BrideVo.Script
{
    /// <summary>
    /// 腳本所屬文件夾: Name is the folder path below the root ("a/b"); an empty name or "/" is the
    /// root.
    /// </summary>
    public class FolderDoc
    {
        public string Name { get; set; } = string.Empty;

        public ScriptType ScriptType { get; set; }

        /// <summary>The path written to the Script/@Folder attribute, read back into Name.</summary>
        public string FullPath => Name;

        public bool IsRoot()
        {
            return string.IsNullOrEmpty(Name) || Name == "/";
        }

        public override string ToString()
        {
            return FullPath;
        }
    }

    /// <summary>
    /// 腳本庫版本
    /// </summary>
    public class VersionDoc
    {
        public string Version { get; set; }
    }

    /// <summary>
    /// 腳本的編譯資訊 (read from the store without the script text)
    /// </summary>
    public class ScriptCompileInfo
    {
        public string ScriptID { get; set; }
        public ScriptType ScriptType { get; set; }
        public int CompileStatus { get; set; }
        public string CompileMsg { get; set; }
        public string Extra { get; set; }
        public string ParamList { get; set; }
        public System.DateTime LastCompileTime { get; set; }
        public System.DateTime LastCompileOKTime { get; set; }
    }
}
