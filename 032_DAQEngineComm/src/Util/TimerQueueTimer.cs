using System;
using System.ComponentModel;
using System.Threading;

namespace DAQEngineComm
{
    /// <summary>
    /// Periodic timer in the shape of the Windows timer-queue wrapper the callers use: Elapsed fires
    /// every Interval milliseconds on a pool thread between Start and Stop.
    /// </summary>
    public class TimerQueueTimer : IDisposable
    {
        /// <summary>
        /// Only WT_EXECUTEONLYONCE changes behaviour here; the other flags are stored in Flags and
        /// read by nothing else.
        /// </summary>
        [Flags]
        public enum ExecuteFlags : uint
        {
            WT_EXECUTEDEFAULT = 0x00000000,
            WT_EXECUTEINIOTHREAD = 0x00000001,
            WT_EXECUTEINPERSISTENTTHREAD = 0x00000080,
            WT_EXECUTEINWAITTHREAD = 0x00000004,
            WT_EXECUTELONGFUNCTION = 0x00000010,
            WT_EXECUTEONLYONCE = 0x00000008,
            WT_TRANSFER_IMPERSONATION = 0x00000100,
            WT_EXECUTEINTIMERTHREAD = 0x00000020,
        }

        private Timer m_timer;
        private readonly object m_lock = new object();
        private int m_nRunning = 0;

        public int Interval { get; private set; }
        public ExecuteFlags Flags { get; private set; }
        public ISynchronizeInvoke SynchronizingObject { get; set; }
        public event EventHandler Elapsed;

        public TimerQueueTimer(int nIntervalMs, ExecuteFlags flags)
        {
            Interval = nIntervalMs;
            Flags = flags;
        }

        public void Start()
        {
            lock (m_lock)
            {
                // Calling Start on a running timer does nothing. After Stop, Start creates a new
                // timer that waits the full Interval again.
                if (m_timer == null)
                {
                    // A run-once timer gets no period. An Interval of 0 also gives a single
                    // immediate tick, because a period of 0 turns off repeats.
                    int nPeriod = (Flags & ExecuteFlags.WT_EXECUTEONLYONCE) != 0 ? Timeout.Infinite : Interval;
                    m_timer = new Timer(OnTick, null, Interval, nPeriod);
                }
            }
        }

        public void Stop()
        {
            lock (m_lock)
            {
                if (m_timer != null)
                {
                    // Dispose does not wait for a tick in progress, so Elapsed can still run once
                    // after Stop returns.
                    m_timer.Dispose();
                    m_timer = null;
                }
            }
        }

        private void OnTick(object state)
        {
            // A tick that comes while the previous one still runs is skipped, as the queue timer does.
            if (Interlocked.Exchange(ref m_nRunning, 1) == 1)
                return;
            try
            {
                EventHandler handler = Elapsed;
                if (handler == null)
                    return;
                // BeginInvoke returns at once, so m_nRunning is cleared before the handler runs on
                // that thread. The skip rule only covers ticks handled inline.
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                    SynchronizingObject.BeginInvoke(handler, new object[] { this, EventArgs.Empty });
                else
                    handler(this, EventArgs.Empty);
            }
            finally
            {
                Interlocked.Exchange(ref m_nRunning, 0);
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
