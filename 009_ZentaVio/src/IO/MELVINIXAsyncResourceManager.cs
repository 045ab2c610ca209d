/*
 * Gives each async channel a pooled resource that adds send and receive futures to the base
 * resource content. The manager sizes its pool from the connection count. It checks a content out
 * of the pool when a channel is attached and checks it back in when the channel is detached.
 */
namespace ZentaVio.IO
{
	public class MELVINIXAsyncResourceContent : MELVINIXResourceContent
	{
		public MELVINIXAsyncResourceContent()
		{
		}
		public DJFuture<int> ReceiveFuture;
		public DJFuture<int> SendFuture;
		public override void Init()
		{
			// The futures are created before the base Init. Reset depends on Init having run,
			// because it resets them without a null check.
			ReceiveFuture = new DJFuture<int>();
			SendFuture = new DJFuture<int>();

			base.Init();
		}
		public override void Reset()
		{
			SendFuture.Reset();
			ReceiveFuture.Reset();

			base.Reset();
		}
	}
	public class MELVINIXAsyncResourceManager : MELVINIXResourceManager
	{
		private DJResourcePool<MELVINIXAsyncResourceContent> m_resourcePool = new DJResourcePool<MELVINIXAsyncResourceContent>();

		public override void Init(int connection, int sendCount, int receiveCount,
			int sendBufferSize, int receiveBufferSize, object obj)
		{
			m_resourcePool.Name = ToString();
			m_resourcePool.Init(connection, this, false);

			Init(sendCount, receiveCount, sendBufferSize, receiveBufferSize);
		}
		int m_count = 0;
		public override void AttachResource(MELVINIXChannel channel)
		{
			MELVINIXAsyncResourceContent content;
			m_resourcePool.CheckOutResource(out content);
			// Callers test channel.Resource for null after this call before using the channel.
			channel.Resource = content;
		}
		public override void DetachResource(MELVINIXChannel channel)
		{
			m_resourcePool.CheckInResource(channel.Resource
				as MELVINIXAsyncResourceContent);
		}
	}

}
