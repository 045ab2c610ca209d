/*
 * Describes a compiler toolchain as an executable, environment variables and argument fragments,
 * which ToolsetExtensions joins into a command line. Each instance starts with its own new
 * BuildConfiguration.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace BrideVo.Common.Process
{
    public abstract class Toolset
    {
        public virtual BuildConfiguration Configuration { get; set; } = new BuildConfiguration();

        public abstract string ExecutablePath { get; }
        public abstract IDictionary<string, string> EnvironmentVariables { get; set; }

        public abstract string Options { get;  }
        public abstract string Predefine { get; }
        public abstract string LibraryPath { get;  }

        public abstract string IncludePath { get; }

        public abstract string OutputSwitch { get;  }

        public virtual string Lang { get; set; }
    }
}
