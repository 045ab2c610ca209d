using System;
using System.Collections.Generic;

namespace BrideMex.Common.Clouds
{
    /// <summary>
    /// A data set as kept in the cloud: its version, the time it was uploaded and its items.
    /// </summary>
    public class CloudDetail<T>
    {
        public string Version { get; set; }

        public DateTime UpdateTime { get; set; }

        public IEnumerable<T> Source { get; set; } = new List<T>();
    }
}
