/*
 * Packages one command send as a request object: the caller fills Task, Type, Source, Mesg and
 * Input, and Call passes them to the task's SendCommandMessage. The result is also published
 * through an optional Future so another thread can wait for it.
 */
using System;
using System.Text;

namespace ZentaVio
{
	public class DJActiveCommandRequest : IDJMethodRequest
	{
		// 内部发送标记
		private DJActiveCommBasicTask m_task;
		public DJActiveCommBasicTask Task
		{
			get { return m_task; }
			set { m_task = value; }
		}

		private Int32 m_type;
		public Int32 Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		private Int32 m_source;
		public Int32 Source
		{
			get { return m_source; }
			set { m_source = value; }
		}

		private String m_mesg;
		public String Mesg
		{
			get { return m_mesg; }
			set { m_mesg = value; }
		}

		private StringBuilder m_input;
		public StringBuilder Input
		{
			get { return m_input; }
			set { m_input = value; }
		}

		// DJActiveCommBasicTask 任务管理分配
		private DJFuture<Int32> m_future;
		public DJFuture<Int32> Future
		{
			get { return m_future; }
			set { m_future = value; }
		}

		/// <summary>
		/// Returns -1 without sending when Task is null. Otherwise it returns the send result,
		/// forced to -1 when the Future's Set does not return 1.
		/// </summary>
		public virtual Int32 Call()
		{
			// 处理任务 用以发送请求消息 数据放在队列 外部异步等待
			if (m_task == null)
			{
				if (m_future != null)
				{
					m_future.Set(-1);
				}
				return -1;
			}

			Int32 ret = m_task.SendCommandMessage(m_type, m_source, m_mesg, m_input);

			if (m_future != null)
			{
				if (m_future.Set(ret) != 1)
				{
					ret = -1;
				}
			}

			return ret;
		}
	}
} // end namespace
