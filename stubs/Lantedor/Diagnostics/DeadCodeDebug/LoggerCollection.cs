// Stand-in for the framework's legacy category loggers (the framework assembly is not here): one logger per category.
using System;
using System.Collections.Generic;

namespace Lantedor.Diagnostics.DeadCodeDebug
{
    public sealed class LoggerCollection
    {
        readonly Dictionary<string, DeadCodeLogger> m_loggers = new Dictionary<string, DeadCodeLogger>(StringComparer.OrdinalIgnoreCase);

        public static LoggerCollection Instance { get; } = new LoggerCollection();

        /// <summary>
        /// The logger of a category, created the first time it is asked for.
        /// </summary>
        public DeadCodeLogger GetLogger(string category)
        {
            lock (m_loggers)
            {
                if (!m_loggers.TryGetValue(category, out DeadCodeLogger logger))
                {
                    logger = new DeadCodeLogger(category);
                    m_loggers.Add(category, logger);
                }
                return logger;
            }
        }
    }
}
