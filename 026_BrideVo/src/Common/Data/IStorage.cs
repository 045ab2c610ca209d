/*
 * Declares an asynchronous store for scripts and script folders. Queries return collections, while
 * insert, update and delete return bare tasks. Every operation takes an untyped query object whose
 * shape the implementation defines.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BrideVo.Script;

namespace BrideVo.Common.Data
{
    public interface IStorage
    {
        bool DryRun { get; set; }

        Task<IEnumerable<ScriptDoc>> QueryScriptsAsync(Object q);
        Task<IEnumerable<ScriptCompileInfo>> QueryScriptCompileInfosAsync(Object q);

        Task InsertScriptsAsync(Object q);

        Task UpdateScriptsAsync(Object q);

        Task DeleteScriptsAsync(Object q);

        Task<IEnumerable<FolderDoc>> QueryScriptFoldersAsync(Object q);

        Task InsertScriptFoldersAsync(Object q);

        Task UpdateScriptFoldersAsync(Object q);

        Task DeleteScriptFoldersAsync(Object q);
    }
}
