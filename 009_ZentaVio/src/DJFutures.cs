/*
 * Collects results from several parallel sub-requests under one overall timeout. DJFutures counts
 * distinct tokens as SetToken delivers them. Once the count reaches the total given to InitTokens,
 * it publishes a snapshot of all values and wakes the waiter. On timeout, Get returns whatever has
 * arrived. DJFuturesManager links each sub-token to its parent token so workers can report by
 * sub-token alone. The intended order is InitFutures, InitTokens, SetFutures from the workers,
 * GetFutures, then ClearFutures.
 */
using System.Collections.Generic;
using System.Threading;

namespace ZentaVio
{
    /// <summary>
    /// 同步执行多个异步任务结果获取类, 支持多个任务的整体超时, 
    /// 即允许个体在任意时刻返回, 总的时间累计可以设置超时时间
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DJFutures<T>: DJDisposable
    {
        // 锁对象, 保证获取结果的线程安全
        private object m_lockObj = new object();
        /// <summary>
        /// Becomes 1 once a complete result set has been published by Set.
        /// </summary>
        private int m_set;
        private Dictionary<string, T> m_values;

        /// <summary>
        /// Token to value; tokens not yet answered hold default(T).
        /// </summary>
        private Dictionary<string, T> m_tokens = new Dictionary<string, T>();
        /// <summary>
        /// Tokens already answered, so a repeated SetToken for one is ignored and not counted
        /// twice.
        /// </summary>
        private Dictionary<string, string> m_receiveTokens = new Dictionary<string, string>();
        private int m_receiveCount = 0;
        /// <summary>
        /// Number of answers that completes the set, taken from the InitTokens array length.
        /// </summary>
        private int m_totalCount = 0;
        
        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        /// <summary>
        /// 设置tokens数组
        /// </summary>
        /// <param name="tokens"></param>
        public void InitTokens(string[] tokens)
        {
            lock (m_lockObj)
            {
                // The total is the raw array length, while only distinct non-empty tokens get
                // entries. For example, {"a","a",""} sets a total of 3 but stores only "a".
                m_totalCount = tokens.Length;

                foreach (string token in tokens)
                {
                    if (!string.IsNullOrEmpty(token) && !m_tokens.ContainsKey(token))
                    {
                        m_tokens[token] = default(T);
                    }
                }

                // Covers answers that arrived before InitTokens. It also covers an empty array,
                // where 0 equals 0 and an empty result is published at once.
                if (m_receiveCount == m_totalCount)
                {
                    Dictionary<string, T> results = GetResults();
                    Set(results);
                }
            }
        }

        /// <summary>
        /// 设置token对应的返回值
        /// </summary>
        /// <param name="token"></param>
        /// <param name="value"></param>
        public void SetToken(string token, T value)
        {
            lock (m_lockObj)
            {
                // Only the first value for each non-empty token counts, and a token not passed to
                // InitTokens is still stored and counted. With tokens {"a","b","c"}, answers for
                // "a" and "b" give 2 of 3; "c" makes 3, which publishes {a,b,c}.
                if (!string.IsNullOrEmpty(token) && !m_receiveTokens.ContainsKey(token))
                {
                    m_receiveCount++;

                    m_tokens[token] = value;
                    m_receiveTokens[token] = token;

                    if (m_receiveCount == m_totalCount)
                    {
                        Dictionary<string, T> results = GetResults();
                        Set(results);
                    }
                }
            }
        }

        // 设置返回值, 获取者会返回给调用者, 只能设置一次
        public int Set(Dictionary<string, T> values)
        {
            lock (m_lockObj)
            {
                if (m_set == 0)
                {
                    Interlocked.Exchange(ref m_set, 1);
                    m_values = values;
                    Monitor.Pulse(m_lockObj);
                }
            }

            return DJConstant.DJ_OK;
        }

        // 获取SET结果, 获取时不刷新SET设置, 获取时支持超时功能
        public Dictionary<string, T> Get(int timeout)
        {
            Dictionary<string, T> rtnValue = null;

            lock (m_lockObj)
            {
                if (m_set == 0)
                {
                    // On timeout m_values is still null, so the fallback below returns a partial
                    // snapshot, e.g. {a:va, b:vb, c:default} when "c" never answered.
                    if (Monitor.Wait(m_lockObj, timeout))
                    {
                        // Wait()后, 第一个获取到m_lockObj对象的线程将再次获取到调度
                        rtnValue = m_values;
                    }

                    if (rtnValue == null)
                    {
                        rtnValue = GetResults();
                    }
                }
                else
                {
                    // Once published, every later Get returns the same dictionary object until
                    // Reset.
                    rtnValue = m_values;
                }                
            }

            return rtnValue;
        }

        /// <summary>
        /// Clears tokens, counts and result and pulses, so a pending Get wakes and returns an empty
        /// snapshot.
        /// </summary>
        public void Reset()
        {
            lock (m_lockObj)
            {
                Interlocked.Exchange(ref m_set, 0);
                m_values = null;

                m_tokens.Clear();
                m_receiveTokens.Clear();
                m_totalCount = 0;
                m_receiveCount = 0;

                Monitor.Pulse(m_lockObj);
            }
        }

        // 获取多个结果集
        private Dictionary<string, T> GetResults()
        {
            // Returns a copy, so later SetToken calls do not alter a snapshot already handed out.
            Dictionary<string, T> rtnValue = new Dictionary<string, T>();

            foreach (KeyValuePair<string, T> kv in m_tokens)
            {
                rtnValue.Add(kv.Key, kv.Value);
            }

            return rtnValue;
        }
    }

    /// <summary>
    /// 同步执行多个异步任务结果获取类, 支持多个任务的整体超时, 
    /// 即允许个体在任意时刻返回, 总的时间累计可以设置超时时间
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DJFuturesManager<T>
    {
        // subToken与Futures对象的Map对象
        private Dictionary<string, string> m_futuresTokenMap = new Dictionary<string, string>();

        // token对应的所有SubToken集合
        private Dictionary<string, List<string>> m_tokenFuturesMap = new Dictionary<string, List<string>>();

        // token与Futures对象的Map对象
        private Dictionary<string, DJFutures<T>> m_futuress = new Dictionary<string, DJFutures<T>>();

        // lock锁对象
        private object m_locjOkj = new object();

        /// <summary>
        /// 初始化获取结果
        /// </summary>
        /// <param name="token">init获取消息令牌</param>
        /// <param name="tokens">init拆分获取的所有token数组</param>
        public void InitFutures(string token, string[] tokens)
        {
            // Drops the sub-token links left from an earlier use of this token, then maps each new
            // sub-token to it. The expected total is set separately by InitTokens; until then no
            // answer count can complete the set.
            lock (m_locjOkj)
            {
                CleanDataMap(token);

                List<string> subTokens = new List<string>();
                for (int i = 0; i < tokens.Length; i++)
                {
                    subTokens.Add(tokens[i]);
                    // A sub-token already linked to another token is moved to this one.
                    m_futuresTokenMap[tokens[i]] = token;
                }
                m_tokenFuturesMap[token] = subTokens;

                // multiFutures
                if (m_futuress.ContainsKey(token))
                {
                    m_futuress[token].Reset();
                }
                else
                {
                    m_futuress[token] = new DJFutures<T>();
                }
            }
        }

        /// <summary>
        /// 设置future中的tokens
        /// </summary>
        /// <param name="token">init获取消息令牌</param>
        /// <param name="tokens">设置个体获取的内部token数组</param>
        public void InitTokens(string token, string[] tokens)
        {
            lock (m_locjOkj)
            {
                // multiFutures
                if (m_futuress.ContainsKey(token))
                {
                    // An unknown token makes this call do nothing.
                    m_futuress[token].InitTokens(tokens);
                }
            }
        }

        /// <summary>
        /// 设置获取结果
        /// </summary>
        /// <param name="subToken">个体获取消息令牌</param>
        /// <param name="value">设置结果值</param>
        public void SetFutures(string subToken, T value)
        {
            DJFutures<T> future = null;

            // Resolves the sub-token to its parent's DJFutures under the manager lock, then stores
            // the value outside it; unmapped sub-tokens are dropped. The value is keyed by the
            // sub-token itself, so its keys line up with InitTokens' defaults only when InitTokens
            // was given these same sub-tokens.
            lock (m_locjOkj)
            {
                if (m_futuresTokenMap.ContainsKey(subToken))
                {
                    string token = m_futuresTokenMap[subToken];
                    if (m_futuress.ContainsKey(token))
                    {
                        future = m_futuress[token];
                    }
                }                
            }

            if (future != null)
            {
                future.SetToken(subToken, value);
            }
        }

        /// <summary>
        /// 提取future结果
        /// </summary>
        /// <param name="token">init获取消息令牌</param>
        /// <param name="timeout">任务获取超时时间</param>
        /// <returns>返回的future结果</returns>
        public Dictionary<string, T> GetFutures(string token, int timeout)
        {
            // Returns null for an unknown token, otherwise DJFutures.Get's complete or partial
            // result.
            Dictionary<string, T> rtnValue = null;

            DJFutures<T> future = null;
            lock (m_locjOkj)
            {
                if (m_futuress.ContainsKey(token))
                {
                    future = m_futuress[token];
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
        public void ResetFutures(string token)
        {
            DJFutures<T> future = null;

            lock (m_locjOkj)
            {
                if (m_futuress.ContainsKey(token))
                {
                    future = m_futuress[token];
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
        public void ClearFutures(string token)
        {
            DJFutures<T> future = null;

            // Removes the DJFutures and its sub-token links under the lock, then disposes it
            // outside; a later GetFutures on the token returns null.
            lock (m_locjOkj)
            {
                if (m_futuress.ContainsKey(token))
                {
                    future = m_futuress[token];
                    m_futuress.Remove(token);
                }

                CleanDataMap(token);
            }

            if (future != null)
            {
                future.DisposeManaged();
            }
        }

        /// <summary>
        /// Caller must hold m_locjOkj. A sub-token is unmapped only if it still points to this
        /// token, so one reassigned by a later InitFutures keeps its new link.
        /// </summary>
        private void CleanDataMap(string token)
        {
            if (m_tokenFuturesMap.ContainsKey(token))
            {
                foreach(string subToken in m_tokenFuturesMap[token])
                {
                    if (m_futuresTokenMap.ContainsKey(subToken) && m_futuresTokenMap[subToken] == token)
                    {
                        m_futuresTokenMap.Remove(subToken);
                    }
                }

                m_tokenFuturesMap[token].Clear();
                m_tokenFuturesMap.Remove(token);
            }
        }
    }
}
