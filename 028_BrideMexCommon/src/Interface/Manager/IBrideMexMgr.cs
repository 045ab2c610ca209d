using System;
using System.Collections.Generic;

namespace BrideMex.Interface.Manager
{
    /// <summary>
    /// Declares no members.
    /// </summary>
    public interface IBrideMexMgr
    {
    }
}
