/*
 * Holds a log file stream along with its target and a running count, all as settable properties.
 */
using System;

using System.IO;

namespace ZentaVio
{
    public class DJLogStream
    {
        public String Target
        {
            get;
            set;
        }

        public FileStream Stream
        {
            get;
            set;
        }

        public Int32 CurrentCount
        {
            get;
            set;
        }
    }
}
