/*
 * Pre-creates a fixed number of T instances in a stack and hands them out and back under a lock on
 * that stack. The pool never grows: once the stack is empty, CheckOutResource returns 0 and a
 * default T.
 */
using System.Collections.Generic;

namespace ZentaVio
{
    public class DJResourceBasicPool<T> where T : new()
    {
        private int m_poolSize;

        private Stack<T> m_contexts = new Stack<T>();
        public Stack<T> Contexts
        {
            get { return m_contexts; }
        }

        /// <summary>
        /// Calling Init again adds another poolSize instances on top of those already pooled.
        /// </summary>
        public void Init(int poolSize, object token)
        {
            // set
            m_poolSize = poolSize;

            // init
            for (int j = 0; j < m_poolSize; j++)
            {
                T context = new T();
                m_contexts.Push(context);
            }
        }

        /// <summary>
        /// Returns 1 with the most recently checked-in instance, in last-in-first-out order.
        /// </summary>
        public int CheckOutResource(out T context)
        {
            int result = 1;
            context = default(T);

            // lock
            lock (m_contexts)
            {
                // current acceptor
                if (m_contexts.Count > 0)
                {
                    context = m_contexts.Pop();
                }
                else
                {
                    result = 0;
                }
            }

            return result;
        }

        public int CheckInResource(T context)
        {
            int result = 1;

            // lock
            lock (m_contexts)
            {
                m_contexts.Push(context);
            }

            return result;
        }

    }
}
