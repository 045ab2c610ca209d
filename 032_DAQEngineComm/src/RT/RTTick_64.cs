using System.Linq;


namespace DAQEngineComm.RT
{
    //server name: Tick[64]
    public class RTTick_64 : RTTickBase_Timebase
    {
        /// <summary>
        /// Price response from Server [lPrice]
        /// </summary>
        public int lPrice { get; set; }

        /// <summary>
        /// Total Volume response from Server [lVolume]  //include odd volume
        /// </summary>
        public int lVolume { get; set; }

        /// <summary>
        /// OddLot Voume response from Server [lOddVolume]  //not include in (lVolume)
        /// </summary>
        public int lOddVolume { get; set; }

        /// <summary>
        /// Total in Volume response from Server [lInVolume]  //include odd volume
        /// </summary>
        public int lInVolume { get; set; }

        /// <summary>
        /// Total out Volume response from Server [lOutVolume]  //include odd volume
        /// </summary>
        public int lOutVolume { get; set; }

        /// <summary>
        /// Total flat Volume response from Server [lFlatVolume]  //include odd volume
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

        /// <summary>
        /// Trade counts split into in, out and flat, in the same way the volume fields above are
        /// split.
        /// </summary>
        public int lTicks { get; set; }
        public int lInTicks { get; set; }
        public int lOutTicks { get; set; }
        public int lFlatTicks { get; set; }

        /// <summary>
        /// Small-order volume split into in, out and flat, so that small = in + out + flat in the
        /// same way as the totals.
        /// </summary>
        public int lSmallVol { get; set; }
        public int lSmallInVol { get; set; }
        public int lSmallOutVol { get; set; }
        public int lSmallFlatVol { get; set; }

        /// <summary>
        /// Small-order tick counts, split the same way as the small-order volume.
        /// </summary>
        public int lSmallTicks { get; set; }
        public int lSmallInTicks { get; set; }
        public int lSmallOutTicks { get; set; }
        public int lSmallFlatTicks { get; set; }

        /// <summary>
        /// Main-order volume split into in, out and flat.
        /// </summary>
        public int lMainVol { get; set; }
        public int lMainInVol { get; set; }
        public int lMainOutVol { get; set; }
        public int lMainFlatVol { get; set; }

        /// <summary>
        /// Main-order tick counts split into in, out and flat.
        /// </summary>
        public int lMainTicks { get; set; }
        public int lMainInTicks { get; set; }
        public int lMainOutTicks { get; set; }
        public int lMainFlatTicks { get; set; }
    }
}
