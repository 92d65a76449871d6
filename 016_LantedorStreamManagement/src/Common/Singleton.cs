using System.Threading;

namespace Lantedor.StreamManagement.Common
{
    /// <summary>
    /// This class is a implementation of the "light"-holder, "one"-writer, "many"-readers pattern. Using lock.
    /// Note that we don't prevent the user to call its private ctor.
    /// </summary>
    /// <typeparam name="T">The type we want to convert in a Singleton.</typeparam>
    public class Singleton<T> where T : class, new()
    {
        /// <summary>
        /// The underlying lock used to protect the singleton instance
        /// </summary>
        protected static readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim();

        private static T m_instance;

        /// <summary>
        /// Thread safe getter for the Singleton.
        /// </summary>
        public static T Instance
        {
            get
            {
                try
                {
                    m_lock.EnterReadLock();
                    if (m_instance != null)
                        return m_instance;

                    m_lock.ExitReadLock();

                    try
                    {
                        m_lock.EnterWriteLock();
                        if (m_instance != null)
                            return m_instance;

                        m_instance = new T();
                        return m_instance;
                    }
                    finally
                    {
                        m_lock.ExitWriteLock();
                        m_lock.EnterReadLock();
                    }
                }
                finally
                {
                    m_lock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Verify that the current instance pointer is the singleton
        /// </summary>
        /// <param name="ptr">the current instance pointer</param>
        /// <returns></returns>
        public static bool IsThisTheSingletonInstance(T ptr)
        {
            using (m_lock.ReadLock())
            {
                return m_instance == ptr;
            }
        }

        /// <summary>
        /// Releases the singleton instance.
        /// </summary>
        protected void ReleaseSingleton()
        {
            using (m_lock.WriteLock())
            {
                m_instance = null;
            }
        }
    }
}
