/*
 * Bundles the buffers that one channel uses; MELVINIXResourceManager pools these bundles. Init
 * makes three streams from the manager and checks one buffer out for sending and one for
 * receiving. Reset cleans the streams and rewinds both buffers, so a returned bundle can serve
 * another channel without checking its buffers out again.
 */
namespace ZentaVio.IO
{
    public class MELVINIXResourceContent : DJResourceContext
    {
        #region 属性

        public DJBufferStream SendBatchBufferStream { get; set; }

        public DJBufferStream SendBufferStream { get; set; }

        public DJBufferStream ReceiveBufferStream { get; set; }

        public DJBuffer SendBuffer { get; set; }

        public DJBuffer ReceiveBuffer { get; set; }

        #endregion

        #region 方法

        /// <summary>
        /// Token must be the owning MELVINIXResourceManager; any other Token makes manager null and the
        /// first Create call throws.
        /// </summary>
        public override void Init()
        {
            MELVINIXResourceManager manager = this.Token as MELVINIXResourceManager;

            this.SendBatchBufferStream = manager.CreateSendBufferStream();
            this.SendBufferStream = manager.CreateSendBufferStream();
            this.ReceiveBufferStream = manager.CreateReceiveBufferStream();

            // SendBuffer comes from the manager's SendBufferPool through SendBufferStream; the
            // batch stream gets no buffer of its own.
            this.SendBuffer = this.SendBufferStream.BufferPool.CheckOutBuffer();
            this.ReceiveBuffer = this.ReceiveBufferStream.BufferPool.CheckOutBuffer();
        }

        public override void Reset()
        {
            this.SendBatchBufferStream.Clean();
            this.SendBufferStream.Clean();
            this.ReceiveBufferStream.Clean();

            // Only positions are rewound; both buffers stay checked out by this bundle.
            this.SendBuffer.Current = 0;
            this.ReceiveBuffer.Current = 0;
        }

        #endregion
    }

}
