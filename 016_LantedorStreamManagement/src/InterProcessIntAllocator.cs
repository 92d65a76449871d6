using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Security.AccessControl;
using System.Threading;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// int generator for backend code
    /// </summary>
    public partial class InterProcessIntAllocator
    {
        /// <summary>
        /// Default minimal value.
        /// </summary>
        private const ushort DefaultMinPort = 20000;

        /// <summary>
        /// Default maximal value.
        /// </summary>
        private const ushort DefaultMaxPort = 25000;

        /// <summary>
        /// Default Map name.
        /// </summary>
        private const string MapName = "com.lantedor.geckos.test_allocator";

        private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(InterProcessIntAllocator));

        /// <summary>
        /// Singleton for the Misc use and for the tests.
        /// </summary>
        public static readonly InterProcessIntAllocator MiscRange = new InterProcessIntAllocator(MapName, DefaultMinPort, DefaultMaxPort);

        private readonly MemoryMappedFile m_mappedFile;
        private readonly MemoryMappedViewAccessor m_mappedView;
        private readonly IntPtr m_mapPtr;
        private readonly string m_mapName;
        private ushort m_minPort;
        private ushort m_maxPort;

        /// <summary>
        /// Ctor for InterProcessIntAllocator
        /// </summary>
        /// <param name="mapName">The mapping name between prcoceesses.</param>
        /// <param name="minPort">The minimal value for the generated range.</param>
        /// <param name="maxPort">The maximal value for the generated range.</param>
        public InterProcessIntAllocator(string mapName, ushort minPort, ushort maxPort)
        {
            m_mappedFile = MemoryMappedFile.CreateOrOpen(mapName, sizeof(int), MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.None, null, HandleInheritability.None);
            m_mappedView = m_mappedFile.CreateViewAccessor();
            m_mapPtr = m_mappedView.SafeMemoryMappedViewHandle.DangerousGetHandle();
            m_mapName = mapName;
            m_minPort = minPort;
            m_maxPort = maxPort;

            s_logger.Info?.Trace($"Map {m_mapName} created. Range [{m_minPort}->{m_maxPort}]");
        }

        /// <summary>
        /// Updates the max range.
        /// </summary>
        /// <param name="minPort">The min port for the next updated range.</param>
        /// <param name="maxPort">The max port for the next updated range.</param>
        /// <exception cref="ArgumentException">if the minPort is greater than the maxPort.</exception>
        public void UpdateRange(ushort minPort, ushort maxPort)
        {
            if (minPort > maxPort)
            {
                throw new ArgumentOutOfRangeException(nameof(minPort), $"Min value must be lower than max ({minPort} > {maxPort})");
            }

            s_logger.Info?.Trace($"{m_mapName} changed range from [{m_minPort}->{m_maxPort}] to [{minPort}->{maxPort}]");

            if (minPort > m_maxPort)
            {
                m_maxPort = maxPort;
                m_minPort = minPort;
            }
            else
            {
                m_minPort = minPort;
                m_maxPort = maxPort;
            }
        }

        /// <summary>
        /// Generate a int from the next range.
        /// </summary>
        public ushort Pull()
        {
            var port = InternalPull(default(SpinWait), 0);

            s_logger.Debug?.Trace($"{m_mapName} generated #{port}");
            return port;
        }

        /// <summary>
        /// Peek the value of the next pull.
        /// </summary>
        public unsafe int Peek()
        {
            return (ushort)(*(int*)m_mapPtr) + 1;
        }
    }
}
