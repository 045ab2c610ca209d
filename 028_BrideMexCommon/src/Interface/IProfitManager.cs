using System;
using System.Collections.Generic;

namespace BrideMex.Interface
{
    /// <summary>
    /// Declares no members, so any type can implement it without code.
    /// </summary>
    public interface IProfitManager
    {
    }
}
