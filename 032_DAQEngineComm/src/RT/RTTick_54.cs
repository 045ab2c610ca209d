using System.Linq;


namespace DAQEngineComm.RT
{
    //server name: Tick[54]
    public class RTTick_54 : RTTickBase_Timebase
    {
        /// <summary>
        /// Price response from Server [lPrice]
        /// </summary>
        public int lPrice { get; set; }

        /// <summary>
        /// Volume response from Server [lVolume]
        /// </summary>
        public int lVolume { get; set; }

        /// <summary>
        /// OddLot Voume response from Server [lOddVolume]  //not include in (lVolume)
        /// </summary>
        public int lOddVolume { get; set; }

        /// <summary>
        /// Total in Volume response from Server [lInVolume]
        /// </summary>
        public int lInVolume { get; set; }

        /// <summary>
        /// Total out Volume response from Server [lOutVolume]
        /// </summary>
        public int lOutVolume { get; set; }

        /// <summary>
        /// Total flat Volume response from Server [lFlatVolume]
        /// </summary>
        public int lFlatVolume { get; set; }

        /// <summary>
        /// Odd in Volume response from Server [lOddInVolume]  //not include in (lInVolume)
        /// </summary>
        public int lOddInVolume { get; set; }

        /// <summary>
        /// Odd out Volume response from Server [lOddOutVolume]  //not include in (lOutVolume)
        /// </summary>
        public int lOddOutVolume { get; set; }

        /// <summary>
        /// Odd Flat Volume response from Server [lOddFlatVolume]  //not include in (lFlatVolume)
        /// </summary>
        public int lOddFlatVolume { get; set; }
    }
}
