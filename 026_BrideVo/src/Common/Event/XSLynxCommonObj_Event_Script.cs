/*
 * A synchronous callback handed the global configuration and one script document.
 */
using BrideVo.Script;
namespace BrideVo.Common.Event
{
    public delegate void ScriptOperateCallback(GlobalConfig config, ScriptDoc script);
}
