/*
 * Holds the outcome of one process run. Run fills only ExitCode, StdOut, StdErr and Elapsed, while
 * RunAsync also fills StartTime, ExitTime, both processor times and IsKilled.
 */
using System;
using System.Collections.Generic;

namespace BrideVo.Common.Process
{
    public class ProcessResult
    {
        public string StdOut { get; set; }

        public string StdErr { get; set; }

        public int ExitCode { get; set; }

        public TimeSpan Elapsed { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime ExitTime { get; set; }
        public TimeSpan UserProcessorTime { get; set; }
        public TimeSpan TotalProcessorTime { get; set; }

        public bool IsKilled { get; set; }

        public IEnumerable<Uri> resources { get; set; }
    }
}
