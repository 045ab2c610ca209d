/*
 * Plain settings bag for a compiler preset request, with grammar usage on by default and an
 * optional reporter of a float plus message.
 */
using System;

using BrideVo.Script;
using BrideVo.Common;

namespace XSLynxCompile
{
    public class CompilerPresetRequest
    {
        public WorkItem WorkStage { get; set; }
        public ScriptType Type { get; set; }

        public string Folder { get; set; }
        public bool GrammarUsage { get; set; } = true;
        public string Lang { get; set; }

        public IProgress<(float, string)> reporter;
    }
}
