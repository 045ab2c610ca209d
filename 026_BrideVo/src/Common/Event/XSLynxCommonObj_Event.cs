/*
 * Asynchronous callbacks around a compile: the begin handler takes an untyped argument, and the
 * end handler takes the response.
 */
namespace BrideVo.Common.Event
{
    using System;
    using System.Threading.Tasks;

    using BrideVo.Compile;

    public delegate Task CompileBeginEvent(CompileRequest sender, Object e);

    public delegate Task CompileEndEvent(CompileRequest sender, CompileResponse e);
}
