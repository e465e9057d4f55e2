/*
 * Provides a lock across processes for the SQLite stub database. Each instance opens a named
 * system mutex and waits for it in GetMutex, then releases it in Dispose. The default name carries
 * the Global\ prefix, so on Windows every session and process that uses that name contends for the
 * same lock. Callers create a new instance for each critical section and dispose it in a finally
 * block.
 */
namespace SP2K3DocServer
{
    using System;
    using System.Threading;

    public class CVMutex : IDisposable
    {
        public const string kMutexName = "Global\\FFB74FB6-7942-46a1-9E2E-94FD2D681AF0";
        /// <summary>
        /// Wait limit in milliseconds passed to WaitOne: 600,000, which is ten minutes.
        /// </summary>
        public const int kTimeout = 0x927c0;
        /// <summary>
        /// Name given to the Mutex constructor. Instances with equal names share one system mutex.
        /// </summary>
        protected string m_sMutexName;
        /// <summary>
        /// Non-null only while this instance holds the mutex, or after an abandoned wait. Dispose
        /// releases the mutex only in those cases.
        /// </summary>
        private Mutex m_pMutex = null;
        private bool is_disposed = false;

        public CVMutex()
        {
            this.m_sMutexName = "Global\\FFB74FB6-7942-46a1-9E2E-94FD2D681AF0";
        }

        public CVMutex(string sMutexName)
        {
            this.m_sMutexName = sMutexName;
        }

        /// <summary>
        /// Returns true when the lock is taken within kTimeout. On a timeout the handle is closed
        /// and dropped, so Dispose does not release a mutex it never owned. A system mutex is
        /// recursive for its owning thread, so a thread that already holds it takes it again at
        /// once and must release it once per acquisition.
        /// </summary>
        public bool GetMutex()
        {
            bool flag2;
            bool flag = false;
            try
            {
                this.m_pMutex = new Mutex(false, this.m_sMutexName);
                flag2 = this.m_pMutex.WaitOne(0x927c0, false);
                if (!flag2)
                {
                    this.m_pMutex.Close();
                    this.m_pMutex = null;
                }
            }
            catch (AbandonedMutexException exception)
            {
                // When the previous owner ended without releasing, WaitOne throws, but this thread
                // now owns the mutex. GetMutex returns false while m_pMutex stays set, so Dispose
                // still releases it.
                string str = exception.ToString();
                return flag;
            }
            return flag2;
        }

        /// <summary>
        /// Disposing releases the mutex whenever a handle is held; a timed-out wait keeps no handle.
        /// Callers always dispose after GetMutex, including when it returns false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.is_disposed && disposing)
            {
                if (this.m_pMutex != null)
                {
                    // ReleaseMutex must run on the thread that acquired the mutex, so Dispose
                    // belongs on the same thread as GetMutex.
                    this.m_pMutex.ReleaseMutex();
                    this.m_pMutex = null;
                }
                this.is_disposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
