/*
 * Carries a compile result: a status, resource URIs, a message and an exception list, the last two
 * starting empty so callers can use them without a null check.
 */
using BrideVo.Script;
using System;
using System.Collections.Generic;

namespace BrideVo.Compile
{
    /// <summary>
    /// 編譯結果
    /// </summary>
    public class CompileResponse
    {
        public CompileStatus Status { get; set; }

        public IEnumerable<Uri> resources { get; set; }

        public string Message { get; set; } = string.Empty;

        public List<CompileException> Exceptions { get; set; } = new List<CompileException>();
    }
}
