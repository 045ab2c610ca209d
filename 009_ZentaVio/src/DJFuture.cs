/*
 * One-shot result slots for handing a value from a producing thread to a waiting one. DJFuture
 * holds a single value behind a monitor: Set stores it once and pulses, and Get waits up to a
 * timeout for it. DJFutureManager keys futures by string token. The expected order is InitFuture,
 * then the producer's SetFuture and the consumer's GetFuture, then ClearFuture.
 */
using System.Collections.Generic;
using System.Threading;

namespace ZentaVio
{
    /// <summary>
    /// 异步任务个体的结果获取类, 支持个体一个任务的超时获取
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DJFuture<T>: DJDisposable
    {
        // 锁对象, 保证获取结果的线程安全
        private object m_lockObj = new object();
        /// <summary>
        /// Becomes 1 once Set has stored a value; later Sets are ignored until Reset.
        /// </summary>
        private int m_set;
        private T m_value;
        
        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        // 设置返回值, 获取者会返回给调用者, 只能设置一次
        public int Set(T value)
        {
            lock (m_lockObj)
            {
                // A second Set before Reset keeps the first value and still returns DJ_OK.
                if (m_set == 0)
                {
                    Interlocked.Exchange(ref m_set, 1);
                    m_value = value;
                    // Wakes one thread blocked in Get.
                    Monitor.Pulse(m_lockObj);
                }
            }

            return DJConstant.DJ_OK;
        }

        // 获取SET结果, 获取时不刷新SET设置, 获取时支持超时功能
        public T Get(int timeout)
        {
            // Returns default(T) on timeout, so for reference types null means no result arrived.
            T rtnValue = default(T);

            lock (m_lockObj)
            {
                if (m_set == 0)
                {
                    // Wait releases the lock and returns false on timeout; true means a Set or a
                    // Reset pulsed. After a Reset the value read here is default(T).
                    if (Monitor.Wait(m_lockObj, timeout))
                    {
                        // Wait()后, 第一个获取到m_lockObj对象的线程将再次获取到调度
                        rtnValue = m_value;
                    }
                }
                else
                {
                    rtnValue = m_value;
                }                
            }

            return rtnValue;
        }

        /// <summary>
        /// Clears the flag and value and pulses, so a thread already waiting in Get wakes with
        /// default(T) instead of waiting out its timeout.
        /// </summary>
        public void Reset()
        {
            lock (m_lockObj)
            {
                Interlocked.Exchange(ref m_set, 0);                
                m_value = default(T);
                Monitor.Pulse(m_lockObj);
            }
        }
    }    

    /// <summary>
    /// 异步任务的结果获取基类
    /// 通过init初始化通讯token
    /// 异步任务通过set设置结果
    /// 等待任务同过get获取结果 可以设置超时 超时机制同消息队列处理
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DJFutureManager<T>
    {
        // token与Future对象的Map对象
        private Dictionary<string, DJFuture<T>> m_futureDic = new Dictionary<string, DJFuture<T>>();

        // lock锁对象
        private object m_locjOkj = new object();

        /// <summary>
        /// 初始化获取结果
        /// </summary>
        /// <param name="token">init获取消息令牌</param>
        public void InitFuture(string token)
        {
            // Reusing a live token resets its future rather than replacing it, so a thread already
            // waiting on it keeps the same object.
            lock (m_locjOkj)
            {
                if (m_futureDic.ContainsKey(token))
                {
                    m_futureDic[token].Reset();
                }
                else
                {
                    m_futureDic[token] = new DJFuture<T>();
                }
            }
        }

        /// <summary>
        /// 检查future是否存在
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public bool CheckFuture(string token)
        {
            bool bRtn = false;

            lock (m_locjOkj)
            {
                bRtn = m_futureDic.ContainsKey(token);
            }

            return bRtn;
        }

        /// <summary>
        /// 设置获取结果
        /// </summary>
        /// <param name="token">init获取消息令牌</param>
        /// <param name="value">设置结果值</param>
        public void SetFuture(string token, T value)
        {
            DJFuture<T> future = null;

            // The future is looked up under the manager lock but Set outside it, so the manager
            // lock is never held while the future's own lock is taken. Unknown tokens are ignored.
            lock (m_locjOkj)
            {
                if (m_futureDic.ContainsKey(token))
                {
                    future = m_futureDic[token];
                }
            }

            if (future != null)
            {
                future.Set(value);
            }
        }

        /// <summary>
        /// 提取future结果
        /// </summary>
        /// <param name="token">init获取消息令牌</param>
        /// <param name="timeout">任务获取超时时间</param>
        /// <returns>返回的future结果</returns>
        public T GetFuture(string token, int timeout)
        {
            T rtnValue = default(T);  

            DJFuture<T> future = null;
            // An unknown token returns default(T) at once. The wait itself happens outside the
            // manager lock, so other tokens stay usable meanwhile.
            lock (m_locjOkj)
            {
                if (m_futureDic.ContainsKey(token))
                {
                    future = m_futureDic[token];
                }
            }

            if (future != null)
            {
                rtnValue = future.Get(timeout);
            }

            return rtnValue;
        }

        /// <summary>
        /// 重置future结果, 重置后可以重新设置结果, 主要用于多次获取结果的情况
        /// </summary>
        /// <param name="token">init获取消息令牌</param>
        public void ResetFuture(string token)
        {
            DJFuture<T> future = null;

            lock (m_locjOkj)
            {
                if (m_futureDic.ContainsKey(token))
                {
                    future = m_futureDic[token];
                }
            }

            if (future != null)
            {
                future.Reset();
            }
        }

        /// <summary>
        /// 清除future, 清除后如果再获取结果会造成超时结果, 用于单次获取结果的情况
        /// </summary>
        /// <param name="token">init获取消息令牌</param>
        public void ClearFuture(string token)
        {
            DJFuture<T> future = null;

            // Removes and then disposes the future; a later GetFuture on this token returns
            // default(T) without waiting.
            lock (m_locjOkj)
            {
                if (m_futureDic.ContainsKey(token))
                {
                    future = m_futureDic[token];
                    m_futureDic.Remove(token);
                }
            }

            if (future != null)
            {
                future.DisposeManaged();
            }
        }

        public void ClearAllFuture()
        {
            DJFuture<T> future = null;

            lock (m_locjOkj)
            {
                // Disposes every future while holding the lock, then empties the map.
                foreach (KeyValuePair<string, DJFuture<T>> kv in m_futureDic)
                {
                    future = kv.Value;
                    if (future != null)
                    {
                        future.DisposeManaged();
                    }
                }

                m_futureDic.Clear();
            }
        }
    }
}
