/*
 * Keeps one shared instance per type argument in a static Hashtable, guarded by the table's
 * SyncRoot. Instance() creates the object on first use with the parameterless constructor.
 * Instance(config) creates and stores it only if the type implements IDJSingleton and Initialize
 * accepts the config. SetInstance stores an externally built object.
 */
using System;
using System.Collections;

namespace ZentaVio
{
    /// <summary>
    /// class DJSingleton
    /// </summary>
    /// <typeparam name="T"></typeparam>
    sealed public class DJSingleton<T> where T : new()
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each
        /// DJSingleton&lt;T&gt; has its own table keyed by T's full name.
        /// </summary>
        static Hashtable m_instanceHT = new Hashtable();

        /// <summary>
        /// Instance
        /// </summary>
        /// <returns></returns>
        public static T Instance()
        {
            // Creation and lookup use the same key, typeof(T).ToString().
            string className = typeof(T).ToString();
            object obj = m_instanceHT.SyncRoot;
            System.Threading.Monitor.Enter(obj);
            try
            {
                // Creation happens under the lock, so concurrent first calls still construct only
                // one object.
                if (!m_instanceHT.Contains(className))
                {
                    m_instanceHT.Add(className, new T());
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(obj);
            }
            return (T)m_instanceHT[className];
        }

        /// <summary>
        /// Instance
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static T Instance(string config)
        {
            T retCode = default(T);
            string className = typeof(T).ToString();

            object obj = m_instanceHT.SyncRoot;
            System.Threading.Monitor.Enter(obj);
            try
            {
                // When an instance is already stored, nothing is created and default(T) is
                // returned instead of the stored object.
                if (!m_instanceHT.Contains(className))
                {
                    IDJSingleton singleton = new T() as IDJSingleton;
                    if (singleton != null)
                    {                       
                        // The instance is stored only when Initialize returns a positive value;
                        // otherwise it is dropped and default(T) is returned.
                        if (singleton.Initialize(config) > 0)
                        {
                            m_instanceHT.Add(className, singleton);
                            retCode = (T)singleton;
                        }
                    }

                }
            }
            finally
            {
                System.Threading.Monitor.Exit(obj);
            }
            return retCode;
        }

        /// <summary>
        /// SetInstance
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static bool SetInstance(T instance)
        {
            // Defaults to add-only, which keeps an existing instance in place.
            return SetInstance(instance, true);
        }

        /// <summary>
        /// SetInstance
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="addOnly"></param>
        /// <returns></returns>
        public static bool SetInstance(T instance, bool addOnly)
        {
            bool bolRet = false;
            string className = typeof(T).ToString();

            object obj = m_instanceHT.SyncRoot;
            System.Threading.Monitor.Enter(obj);
            try
            {
                if (!m_instanceHT.Contains(className))
                {
                    m_instanceHT.Add(className, instance);
                }
                else
                {
                    // With addOnly false an existing instance is replaced; with true it is kept
                    // and the argument is ignored.
                    if (!addOnly)
                        m_instanceHT[className] = instance;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(obj);
            }
            return bolRet;
        }
    }
}
