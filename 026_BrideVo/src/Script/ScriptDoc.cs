namespace BrideVo.Script
{
    using System.Collections.Generic;

    using Antlr;
    /// <summary>
    /// Members have no explicit values, so they number 0 to 4 by position; reordering them changes
    /// any stored value.
    /// </summary>
    public enum PlotType
    {
        /// <summary>
        /// 無
        /// </summary>
        none,
        /// <summary>
        /// 正常
        /// </summary>
        plot,
        /// <summary>
        /// 線
        /// </summary>
        plotLine,
        /// <summary>
        /// K線
        /// </summary>
        plotK,
        /// <summary>
        /// 填滿
        /// </summary>
        plotFill
        ,
        Line = plotLine,
        K = plotK,
        Fill = plotFill,
        polyline = plotLine
    };
    /// <summary>
    /// Values are unique only within a base type: STRINGTYPE_SUBTYPE_SymbolGroup and
    /// NUMERICTYPE_SUBTYPE_Field are both 1. Read the subtype together with the argument's base
    /// type.
    /// </summary>
    public enum ArgSubType
    {
        None                                = 0,
        NUMERICTYPE_SUBTYPE_Field           = 1,
        NUMERICTYPE_SUBTYPE_Expression      = 2,
        NUMERICTYPE_SUBTYPE_Date            = 3,
        NUMERICTYPE_SUBTYPE_NoneToField     = 4,
        STRINGTYPE_SUBTYPE_SymbolGroup      = 1,
        Subsitute = NUMERICTYPE_SUBTYPE_Field,
        Expression = NUMERICTYPE_SUBTYPE_Expression,
    };


    /// <summary>
    /// From OK on, members count up by position; append new statuses at the end so stored codes
    /// keep their meaning.
    /// </summary>
    public enum CompileStatus
    {
        None                   = 0,
        OK,
        ParseError,
        TranslateError,
        DependencyError,
        CompileError,
        DBError,
        DLLError,
        Error,
        ScriptNotExist,
        BeautifyError,
        CopyError,
        HttpError,
        CyclicReferenceError,
        // Spellings used by the compiler, its entry points and the compile form.
        Success = OK, ST_SUCCESS = OK, COMPILED_NEEDTOCOMPILE = OK, ST_NOSCRIPT = ScriptNotExist,
        Fail = Error, Failed = Error, UnknownError = Error, EXEC_ERR = Error, ExceptionController = Error,
        SRC_ERR = ParseError, ExceptionParse = ParseError,
        Translate_Fail = TranslateError, TRANSL_ERR = TranslateError, ExceptionTranslate = TranslateError,
        Compile_Fail = CompileError, CMPL_ERR = CompileError, BUILD_ERR = DependencyError,
        SQLT_ERR = DBError, ExceptionUpload = DBError, AuthError = DBError,
        UserStop = DLLError, ExceptionDelete = DLLError, ExceptionLoad = DLLError,
    }

    /// <summary>
    /// How a value is formatted for display; the comment on each member gives its unit or suffix
    /// style.
    /// </summary>
    public enum ValueFormat
    {

        none        = 0,
        auto        = 1,
        full        = 2,
        vfNumeric   = auto,
        percent     = 3, //%
        wy          = 4,  //万亿
        wz          = 5,  //万
        qz          = 6,  //千
        kmb         = 7   //,k,m,b
    }
    public enum LineStyle
    {
        solid       = 0,
        dash        = 1,
        dot         = 2,
        dashdot     = 3,
        dashdotdot  = 4,
        lsSolid     = solid
    };


    /// <summary>
    /// Bar drawing style; each member's comment says where the bar ends.
    /// </summary>
    public enum BarStyle
    {
        solid       = 0, //填滿
        frame       = 1, //只有邊框
        zero        = 2, //下到0
        preclose
            = 3  //下到昨收
        ,
        bsDefault = solid
    };

	/// <summary>
	/// Kind of shape a plot is drawn with.
	/// </summary>
	public enum DrawingStyle
	{
		none		= 0,
		line		= 1,
		bar			= 2,
		point		= 3,
		segment		= 4,
		dsLine		= line
	};

    /// <summary>
    /// Script Type
    /// </summary>
    public enum ScriptType
    {
        /// <summary>
        /// The numeric values are also passed as int nScriptType to the helper methods below.
        /// </summary>
        None        = 0,
        Function    = 1,
        Indicator   = 2,
        Sensor      = 3,
        Filter      = 4,
        Rank        = 5,
        ValueFunction = 6,
        AutoTrade   = 7,
        LocalRank   = 8,
    }

    #region Document

    /// <summary>
    /// Script persistence within an app, user and group scope. IsDisposed allows callers to check
    /// before they reuse the helper.
    /// </summary>
    public interface IScriptDocHelper : System.IDisposable
    {
        bool IsDisposed { get; }
        /// <summary>
        /// Find the script doc by specific name
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="sScriptName">script name</param>
        /// <param name="nScriptType">script type</param>
        /// <returns>the first script doc searched from database</returns>
        ScriptDoc FindScriptDocByName(string sAppID, string sUserID, string sGroup, string sScriptName, int nScriptType);


        /// <summary>
        /// Find the script doc by specific GUID
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="sGUID">script guid</param>
        /// <param name="nScriptType">script type</param>
        /// <returns>the first script doc searched from database</returns>
        ScriptDoc FindScriptDocByGUID(string sAppID, string sUserID, string sGroup, string sGUID, int nScriptType);


        /// <summary>
        /// Find all script docs
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="nScriptType">script type</param>
        /// <returns>a list of script doc</returns>
        IEnumerable<ScriptDoc> FindAllScriptDoc(string sAppID, string sUserID, string sGroup, int nScriptType);


        /// <summary>
        /// Find all script docs from specific script folder
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="sFolder">folder name</param>
        /// <param name="nScriptType">script type</param>
        /// <returns>a list of script doc</returns>
        IEnumerable<ScriptDoc> FindAllScriptDocByFolder(string sAppID, string sUserID, string sGroup, string sFolder, int nScriptType);


        /// <summary>
        /// Find the specific script doc by script name and folder name
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="sScriptName">script name</param>
        /// <param name="sFolder">folder name</param>
        /// <param name="nScriptType">script type</param>
        ScriptDoc FindScriptDocByNameAndFolder(string sAppID, string sUserID, string sGroup, string sScriptName, string sFolder, int nScriptType);


        /// <summary>
        /// Find the specific script compile doc by script id
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sScriptID">script id</param>
        /// <param name="sScriptName">script name</param>
        /// <param name="sFolder">folder name</param>
        /// <returns>script compile doc list</returns>
        IEnumerable<ScriptCompileInfo> FindScriptCompileInfo(int nType, string sAppID, string sUserID, string sScriptID, string sScriptName, string sFolder);

      
        /// <summary>
        /// Insert script into database
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="script">script doc</param>
        /// <returns>inserted row count</returns>
        int InsertScript(string sAppID, string sUserID, string sGroup, ScriptDoc script);


        /// <summary>
        /// Batch insert; returns the total number of rows inserted.
        /// </summary>
        int InsertScript(string sAppID, string sUserID, string sGroup, IEnumerable<ScriptDoc> scripts);


        /// <summary>
        /// Update the specific script in the database
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="script">script doc</param>
        /// <returns>updated row count</returns>
        int UpdateScript(string sAppID, string sUserID, string sGroup, ScriptDoc script);


        /// <summary>
        /// Batch update; returns the total number of rows updated.
        /// </summary>
        int UpdateScript(string sAppID, string sUserID, string sGroup, IEnumerable<ScriptDoc> scripts);

        /// <summary>
        /// Delete the specific script doc by guid
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="sGUID">script guid</param>
        /// <param name="nScriptType">script type</param>
        /// <returns>deleted row count</returns>
        int RemoveScriptByGUID(string sAppID, string sUserID, string sGroup, string sGUID, int nScriptType);


        /// <summary>
        /// Delete the specific script docs by guids
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="sGUIDs">script guids</param>
        /// <param name="nScriptType">script type</param>
        /// <returns>deleted row count</returns>
        int RemoveScriptByGUID(string sAppID, string sUserID, string sGroup, List<string> sGUIDs, int nScriptType);
                
        /// <summary>
        /// Delete the specific script doc by scrip name and folder name
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="sScriptName">script name</param>
        /// <param name="sFolder">folder name</param>
        /// <param name="nScriptType">script type</param>
        int RemoveScriptByNameAndFolder(string sAppID, string sUserID, string sGroup, string sScriptName, string sFolder, int nScriptType);


        /// <summary>
        /// remove all script doc in the specific folder
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        /// <param name="sFolder">folder name</param>
        /// <param name="nScriptType">script type</param>
        /// <returns>deleted row count</returns>
        int RemoveScriptByFolder(string sAppID, string sUserID, string sGroup, string sFolder, int nScriptType);


        /// <summary>
        /// remove all script in this application
        /// </summary>
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>   
        /// <returns>deleted row count</returns>
        int RemoveAllScript(string sAppID, string sUserID, string sGroup);


        /// <summary>
        /// Clears every script of the given type within this scope.
        /// </summary>
        void TruncateTable(string sAppID, string sUserID, string sGroup, ScriptType type);

        /// <summary>
        /// The Sync* methods take no group, unlike the other lookups, so they work across the whole
        /// app and user.
        /// </summary>
        ScriptDoc SyncScriptQueryByGUID(string sAppID, string sUserID, string sGUID, int nScriptType);

        IEnumerable<ScriptDoc> SyncListAllScriptByType(string sAppID, string sUserID, int nScriptType);

        ScriptDoc SyncListScriptByGUID(string sAppID, string sUserID, string sGUID);

        int SyncScriptDeleteByGUID(string sAppID, string sUserID, string sGUID);

        int SyncScriptUpdate(string sAppID, string sUserID, ScriptDoc script);

        /// <summary>
        /// Schema changes to the script table; run them before any query that relies on the new
        /// columns.
        /// </summary>
        void AlterAddColumn(string sAppID, string sUserID, string sGroup, string sColumn, System.Type type);

        void AlterColumnType(string sAppID, string sUserID, string sGroup);
    }

    /// <summary>
    /// Holds the single version record for each app, user and group scope.
    /// </summary>
    public interface IVersionDocHelper : System.IDisposable
    {
        bool IsDisposed { get; }
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        VersionDoc FindVersionDoc(string sAppID, string sUserID, string sGroup);

        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        void InsertVersion(string sAppID, string sUserID, string sGroup, VersionDoc folder);

        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        void UpdateVersion(string sAppID, string sUserID, string sGroup, VersionDoc version);
    }

    /// <summary>
    /// Folders are keyed by name and script type, so two folders may share a name if their types
    /// differ.
    /// </summary>
    public interface IFolderDocHelper : System.IDisposable
    {
        bool IsDisposed { get; }
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        IEnumerable<FolderDoc> FindAllFolderDoc(string sAppID, string sUserID, string sGroup);

        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        IEnumerable<FolderDoc> FindAllFolderDocByType(string sAppID, string sUserID, string sGroup, ScriptType nScriptType);

        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        FolderDoc FindFolderDoc(string sAppID, string sUserID, string sGroup, string sName, ScriptType nScriptType);

        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        int InsertFolder(string sAppID, string sUserID, string sGroup, FolderDoc folder);

        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        int UpdateFolder(string sAppID, string sUserID, string sGroup, FolderDoc newFolderDoc, FolderDoc oldFolderDoc);

        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        int RemoveFolder(string sAppID, string sUserID, string sGroup, FolderDoc folder);
            
        /// <param name="sAppID">application ID</param>
        /// <param name="sUserID">user ID</param>
        /// <param name="sGroup">group</param>
        int RemoveFolderByType(string sAppID, string sUserID, string sGroup, ScriptType nScriptType);
            
       
    }
	#endregion //end of Document

    #region Functions Tracker

    /// <summary>
    /// the interface of function tracker which can track necessary functions.
    /// </summary>
    public interface IFunctionTracker
    {
        /// <summary>
        /// Backing store used to load functions the tracker does not yet hold.
        /// </summary>
        BrideVo.Common.Data.IStorage Storage { get; set; }
        /// <summary>
        /// get function
        /// </summary>
        /// <param name="ns">namespace</param>
        /// <param name="name">function name</param>
        /// <returns>the function doc</returns>
        System.Threading.Tasks.Task<ScriptDoc> GetFuncAsync(string ns, string name);

        /// <summary>
        /// Returns the scripts of the LocalRank type that the tracker holds.
        /// </summary>
        IEnumerable<ScriptDoc> GetLocalRankList();

        /// <summary>
        /// add a function
        /// </summary>
        /// <param name="fnc"></param>
        void Add(ScriptDoc fnc);

        /// <summary>
        /// add a list of function
        /// </summary>
        /// <param name="funcs"></param>
        void Add(IEnumerable<ScriptDoc> funcs);

        /// <summary>
        /// The engine mode the tracked functions are resolved for.
        /// </summary>
        BrideVo.Common.EngineMode Mode { get; set; }
    }

    #endregion //end of the function track
}
