/*
 * Holds a request Id and tick timestamps for timing a request; the HTTP SendAsync fills APIBegin1
 * and APIEnd1 from DateTime.Now.Ticks around its call.
 */
namespace ZentaVio
{
    public class DJAsyncRequestPerfInfo
    {
        public string Id = string.Empty;


        public long BeginTick;


        public long EndTick1;
        public long EndTick2;
        public long EndTick3;
        public long EndTick4;
        public long EndTick;

        
        public long APIBegin1;
        public long APIEnd1;
        public long APIBegin2;
        public long APIEnd2;
        public long APIBegin3;
        public long APIEnd3;
        public long APIBegin4;
        public long APIEnd4;
    }
}
