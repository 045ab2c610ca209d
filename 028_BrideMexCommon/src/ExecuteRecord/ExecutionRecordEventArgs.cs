using System;
using System.Collections.Generic;

namespace BrideMex.Common.ExecuteRecord
{
    public class ExecutionRecordEventArgs
    {
    }
}
