/*
 * Pools IDJResourceContext objects in a stack, giving each a running Index and stamping it with
 * the pool token. When autoAllocate is on, an empty pool grows by another poolSize objects under
 * the lock instead of failing. Check-out calls Init once per object, guarded by Status 0, and
 * calls Start every time. Check-in pushes the object back and calls Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Messaging;

using System.Collections;

namespace ZentaVio
{
    public class DJResourcePool<T> where T : class, IDJResourceContext, new()
    {
        private Stack<T> m_contexts = new Stack<T>();
        public Stack<T> Contexts
        {
            get { return m_contexts; }
        }

        private bool m_autoAllocate;
        private int m_poolSize;
        /// <summary>
        /// Count of objects created so far; the next batch's Index values continue from it. For
        /// example, poolSize 4 gives indexes 0 to 3, then 4 to 7 on the first growth.
        /// </summary>
        private int m_totalCount;
        private object m_token;
        private string m_name = string.Empty;
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public void Init(int poolSize, object token, bool autoAllocate)
        {
            // set
            m_poolSize = poolSize;
            m_token = token;
            m_autoAllocate = autoAllocate;

            // allocate
            Allocate();
        }

        /// <summary>
        /// Called from Init and from CheckOutResource; in the second case the stack lock is already
        /// held.
        /// </summary>
        private void Allocate()
        {
            // init
            for (int j = 0; j < m_poolSize; j++)
            {
                T context = new T();
                context.Index = m_totalCount + j;
                context.Token = m_token;
                m_contexts.Push(context);
            }

            // add
            m_totalCount = m_totalCount + m_poolSize;

            // log
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("DJResourcePool::Allocate OK (Name:{0})(AddCount:{1})(TotalCount:{2})", m_name, m_poolSize.ToString(), m_totalCount.ToString());
            FenroDex.Log(mesg);
        }

        /// <summary>
        /// Returns 0 with a null context only when the pool is empty and auto allocation is off;
        /// otherwise it returns 1 with a started object.
        /// </summary>
        public int CheckOutResource(out T context)
        {
            int rtn = 1;
            context = null;

            // lock
            lock (m_contexts)
            {
                // auto allocate
                if (m_contexts.Count <= 0 && m_autoAllocate == true)
                {
                    // warning
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJResourcePool::CheckOutBuffers Error (Name:{0})(AddCount:{1})(TotalCount:{2})", m_name, m_poolSize.ToString(), m_totalCount.ToString());
                    FenroDex.Log(mesg);

                    // allocate 
                    Allocate();
                }

                // current acceptor
                if (m_contexts.Count > 0)
                {
                    context = m_contexts.Pop();
                    if (context != null && context is T)
                    {
                        // Status 0 marks an object never handed out. Setting it to 1 means the
                        // Pool back-reference and Init happen only on the first check-out, while
                        // Start runs on every check-out.
                        if (context.Status == 0)
                        {
                            context.Pool = this;
                            context.Status = 1;
                            context.Init();
                        }

                        // start
                        context.Start();
                    }
                }
            }

            // ret
            if (context == null)
            {
                rtn = 0;
            }
            return rtn;
        }

        public int CheckInResource(T context)
        {
            int result = 1;

            // lock
            lock (m_contexts)
            {
                // Reset runs after the push but still inside the lock, so no other check-out can
                // take the object before it has been reset.
                m_contexts.Push(context);

                // reset
                context.Reset();
            }

            return result;
        }

    }
}
