/*
 * A base manager owns the send and receive buffer pools and makes streams bound to them. A derived
 * manager adds a pool of MELVINIXResourceContent bundles, one per connection, and attaches them to
 * channels or takes them back. SendBufferPool and ReceiveBufferPool must be assigned before Init,
 * because Init calls Init on both.
 */
namespace ZentaVio.IO
{
    /// <summary>
    /// 资源池管理器
    /// </summary>
    public class MELVINIXResourceManager : MELVINIXResourceBasicManager
    {
        #region 成员变量

        /// <summary>
        /// 资源池
        /// </summary>
        private DJResourcePool<MELVINIXResourceContent> m_resourcePool = new DJResourcePool<MELVINIXResourceContent>();

        private int m_count = 0;

        #endregion

        #region 方法

        #region 管理方法

        /// <summary>
        /// 初始化管理器
        /// </summary>
        public virtual void Init(int connection, int sendCount, int receiveCount, int sendBufferSize, int receiveBufferSize, object obj)
        {
            // Passes this manager into the resource pool; MELVINIXResourceContent.Init expects it
            // as its Token.
            this.m_resourcePool.Init(connection, this, false);
            this.Init(sendCount, receiveCount, sendBufferSize, receiveBufferSize);
        }

        #endregion

        #region 管理接口

        /// <summary>
        /// 安装资源
        /// </summary>
        public override void AttachResource(MELVINIXChannel channel)
        {
            MELVINIXResourceContent temp;
            // The channel gets a bundle from the pool; DetachResource returns it.
            this.m_resourcePool.CheckOutResource(out temp);
            channel.Resource = temp;
        }

        /// <summary>
        /// 卸载资源
        /// </summary>
        public override void DetachResource(MELVINIXChannel channel)
        {
            // channel.Resource is not cleared, so the channel still holds a reference after
            // check-in.
            this.m_resourcePool.CheckInResource(channel.Resource);
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// 资源池基础管理器
    /// </summary>
    public class MELVINIXResourceBasicManager
    {
        #region 属性接口

        public IDJBufferPool SendBufferPool { get; set; }

        public IDJBufferPool ReceiveBufferPool { get; set; }

        #endregion

        #region 方法

        #region 管理方法

        /// <summary>
        /// 初始化管理器
        /// </summary>
        public virtual void Init(int sendCount, int receiveCount, int sendBufferSize, int receiveBufferSize)
        {
            this.SendBufferPool.Init(sendCount, sendBufferSize, true);
            this.ReceiveBufferPool.Init(receiveCount, receiveBufferSize, true);
        }

        #endregion

        #region 管理接口

        /// <summary>
        /// 创建发送缓冲区流
        /// </summary>
        public DJBufferStream CreateSendBufferStream()
        {
            DJBufferStream stream = null;

            // Each call makes a new stream, but all send streams share one SendBufferPool.
            stream = new DJBufferStream();
            stream.BufferPool = this.SendBufferPool;

            return stream;
        }

        /// <summary>
        /// 创建接收缓冲区流
        /// </summary>
        public DJBufferStream CreateReceiveBufferStream()
        {
            DJBufferStream stream = null;

            stream = new DJBufferStream();
            stream.BufferPool = this.ReceiveBufferPool;

            return stream;
        }

        /// <summary>
        /// 安装资源
        /// </summary>
        public virtual void AttachResource(MELVINIXChannel channel)
        {
        }

        /// <summary>
        /// 卸载资源
        /// </summary>
        public virtual void DetachResource(MELVINIXChannel channel)
        {
        }

        #endregion

        #endregion
    }
}
