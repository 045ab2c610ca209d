/*
 * Hands out per-channel resources from two pools: one of DJSocketAsyncResourceContent sized by the
 * connection count, and one of DJSocketAsyncEventArgsContent sized by obj. Attach and check-out
 * call AddResource on what they take from a pool. Detach and check-in call DelResource before
 * returning it, so each resource is built and torn down once per use.
 */
using System;

namespace ZentaVio.IO
{
    public class DJSocketAsyncResourceManager : MELVINIXAsyncResourceManager
    {
        //资源池.
        private DJResourcePool<DJSocketAsyncResourceContent> m_resourcePool = new DJResourcePool<DJSocketAsyncResourceContent>();
        //事件池
        private DJResourcePool<DJSocketAsyncEventArgsContent> m_socketAsyncEventPool = new DJResourcePool<DJSocketAsyncEventArgsContent>();

        private int m_count = 0;

        public override void Init(int connection, int sendCount, int receiveCount, int sendBufferSize, int receiveBufferSize, object obj)
        {
            int count = connection;

            try
            {
                // obj sets the event pool size, and the connection count is kept only if the
                // conversion throws. For example, obj "200" gives 200 and obj "abc" keeps
                // connection, while a null obj converts to 0.
                count = Convert.ToInt32(obj);
            }
            catch (Exception)
            {
            }

            m_resourcePool.Name = ToString();
            m_resourcePool.Init(connection, this, false);

            m_socketAsyncEventPool.Name = ToString();
            m_socketAsyncEventPool.Init(count, this, true);

            Init(sendCount, receiveCount, sendBufferSize, receiveBufferSize);
        }

        public override void AttachResource(MELVINIXChannel channel)
        {
            DJSocketAsyncResourceContent resource;
            m_resourcePool.CheckOutResource(out resource);

            resource.AddResource();

            channel.Resource = resource;
        }

        public override void DetachResource(MELVINIXChannel channel)
        {
            // Expects the resource that AttachResource placed on the channel; channel.Resource
            // itself is not cleared here.
            DJSocketAsyncResourceContent resource = channel.Resource as DJSocketAsyncResourceContent;
            resource.DelResource();

            m_resourcePool.CheckInResource(resource);
        }

        # region IDJSocketAsyncEventArgsCollection

        public DJSocketAsyncEventArgsContent CheckOutSocketAsyncEvent()
        {
            DJSocketAsyncEventArgsContent resource = null;

            m_socketAsyncEventPool.CheckOutResource(out resource);

            resource.AddResource();

            return resource;
        }

        public void CheckInSocketAsyncEvent(DJSocketAsyncEventArgsContent resource)
        {
            resource.DelResource();

            m_socketAsyncEventPool.CheckInResource(resource);
        }

        #endregion
    }
}
