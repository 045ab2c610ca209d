/*
 * Implements the dispose pattern as a base class: Dispose and Close both end in Dispose(true),
 * which runs the DisposeUnManaged and DisposeManaged hooks that subclasses override.
 */
using System;
using System.Xml.Serialization;
namespace ZentaVio
{
    public class DJDisposable : IDJDisposable, IDisposable
    {
        #region IDJDisposable 之介面實作

        private bool m_disposed = false;

        public bool Disposed
        {
            get { return m_disposed; }
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// The hooks run at most once. Unmanaged cleanup runs first, and managed cleanup runs only
        /// when disposing is true.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                //清除 Unmanaged的物件
                DisposeUnManaged();
                if (disposing)
                {
                    //清除Managed的物件
                    DisposeManaged();
                }
            }
            m_disposed = true;
        }

        public virtual void DisposeManaged()
        {
        }

        public virtual void DisposeUnManaged()
        {
        }

        public void Close()
        {
            Dispose();
        }

        #endregion
    }
}
