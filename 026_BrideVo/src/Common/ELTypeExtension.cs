/*
 * Reports whether type equals any listed value: x.Is(a, b) is true when x equals a or b, and false
 * when no values are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SystemState = System.Object;

namespace BrideVo.Common
{
    public static class ELTypeExtension
    {
        public static Boolean Is(this ELType type, params ELType[] types)
        {
            return new List<ELType>( types ).Any<ELType>( t => t.Equals( type )) ;
        }
    }
}
