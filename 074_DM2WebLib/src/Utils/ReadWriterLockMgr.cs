/*
 * Wraps a ReaderWriterLockSlim owned by the caller, so a using block releases whichever lock
 * ReadLock or WriteLock took, even when the block throws. The two flags record which locks Dispose
 * has to exit.
 */
using System;
using System.Threading;

namespace DM2WebLib.Utils
{
    /// <summary>Takes a read or write lock of a ReaderWriterLockSlim and lets it go on Dispose.</summary>
    public class ReadWriterLockMgr : IDisposable
    {
        private readonly ReaderWriterLockSlim m_lock;
        private bool m_read;
        private bool m_write;

        public ReadWriterLockMgr(ReaderWriterLockSlim lockObj)
        {
            m_lock = lockObj;
        }

        public void ReadLock()
        {
            m_lock.EnterReadLock();
            // The flag is set only after EnterReadLock returns, so if entering throws, Dispose
            // exits nothing.
            m_read = true;
        }

        public void WriteLock()
        {
            m_lock.EnterWriteLock();
            m_write = true;
        }

        public void Dispose()
        {
            if (m_write) m_lock.ExitWriteLock();
            if (m_read) m_lock.ExitReadLock();
            // Clearing both flags makes a second Dispose do nothing.
            m_read = m_write = false;
        }
    }
}
