/*
 * Treats two scripts as the same compile target when both their ID and XS match, so they share one
 * CompileStatus.
 */
using BrideVo.Script;
using System;
using System.Collections.Generic;

namespace BrideVo.Common.User
{
    internal class ScriptDocEqualityComparer : IEqualityComparer<ScriptDoc>
    {
        public static ScriptDocEqualityComparer Default { get; } = new ScriptDocEqualityComparer();

        public bool Equals(ScriptDoc x, ScriptDoc y)
        {
            return x.ID.Equals(y.ID) && x.XS.Equals(y.XS);
        }

        public int GetHashCode(ScriptDoc obj)
        {
            return (obj.ID + obj.XS).GetHashCode();
        }
    }
}
