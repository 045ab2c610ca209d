/*
 * Declares how script documents are put in build order and how a script's dependencies are looked
 * up. Both ordering methods, synchronous and asynchronous, take the same inputs: a function
 * tracker, a cancellation token and two inclusion flags. The dependency lookup is a per-script
 * map.
 */
namespace BrideVo.Common
{
    using System.Collections.Generic;

    using BrideVo.Script;

    public interface IDependentGraph
    {
        IEnumerable<FieldType> FieldPriority { get; set; }

        IList<ScriptDoc> GetBuildOrder(IEnumerable<ScriptDoc> scripts, IFunctionTracker tracker, System.Threading.CancellationToken cancel_token, bool include_all_users, bool include_all_function);

        System.Threading.Tasks.Task<IList<ScriptDoc>> GetBuildOrderAsync(IEnumerable<ScriptDoc> scripts, IFunctionTracker tracker, System.Threading.CancellationToken cancel_token, bool include_all_users, bool include_all_function);

        Dictionary<string, bool> GetDependentScript(ScriptDoc script);
    }
}
