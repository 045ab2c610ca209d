using System.Linq;


namespace DAQEngineComm.RT
{
    //server name: Tick[75]
    public class RTTick_75 : RTTickBase_Timebase
    {
        /// <summary>
        /// Price response from Server
        /// </summary>
        public double dPrice { get; set; }

        /// <summary>
        /// Total Volume response from Server  //include odd volume
        /// </summary>
        public int lVolume { get; set; }

        /// <summary>
        /// Total in Volume response from Server  //include odd volume
        /// </summary>
        public int lInVolume { get; set; }

        /// <summary>
        /// Total out Volume response from Server  //include odd volume
        /// </summary>
        public int lOutVolume { get; set; }

        /// <summary>
        /// Total flat Volume response from Server  //include odd volume
        /// </summary>
        public int lFlatVolume { get; set; }
    }
}
