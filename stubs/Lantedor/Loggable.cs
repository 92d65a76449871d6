// Stand-in for the framework's loggable base class (the framework assembly is not here): an object with its own instance
// logger, disposed with it.
using System;
using Lantedor.Diagnostics.Logging;

namespace Lantedor
{
    public abstract class Loggable : Disposable
    {
        private readonly Lazy<IInstanceLogger> m_logger;

        protected Loggable()
            : this(null)
        {
        }

        protected Loggable(string friendlyName)
        {
            m_logger = new Lazy<IInstanceLogger>(() => GlobalLogManager.CreateInstanceLogger(this, friendlyName));
        }

        protected IInstanceLogger Logger => m_logger.Value;

        protected override void OnDispose()
        {
            base.OnDispose();
            if (m_logger.IsValueCreated)
            {
                m_logger.Value.Dispose();
            }
        }
    }
}
