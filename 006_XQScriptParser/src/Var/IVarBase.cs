using BrideVo.Common;

namespace XQScriptParser.Var
{
    /// <summary>
    /// A script variable as the code generator sees it. IsSerial and IsRef are settable, so they
    /// can change after the variable is created.
    /// </summary>
    public interface IVarBase
    {
        string Name { get; }

        ELType BaseType { get; }

        bool IsSerial { get; set; }

        bool IsArray { get; }

        bool IsRef { get; set; }

        bool IsInput { get; }

        /// <summary>
        /// The number of array dimensions, meaningful when IsArray is true.
        /// </summary>
        int ArrayDim { get; }

        bool IsIntrabarpersist { get; }

        /// <summary>A group input (all inputs of the group share its type).</summary>
        bool IsGroup { get; }

        /// <summary>Fixed before the script runs (an input of a script that is not a function).</summary>
        bool IsPreExecConst { get; }
    }
}
