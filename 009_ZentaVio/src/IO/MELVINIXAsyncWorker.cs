/*
 * Holds the channel, byte count, buffer and token that one I/O completion reports to its handler.
 */
using System;
using System.Net.Sockets;

namespace ZentaVio.IO
{
	/// <summary>
	/// 由于一个事件只能传一个对象, 所以使用这个类来传递所有的对象
	/// </summary>
	public class MELVINIXAsyncWorker
	{
		public MELVINIXAsyncChannel Channel;
		public int Transferred;
		public DJBuffer Buffer;
		public Object Token;
	}

}
