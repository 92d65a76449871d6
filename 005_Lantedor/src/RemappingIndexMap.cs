/*
 * Hands out display-queue slots to parser-queue slots from a display pool that is larger than the
 * parser queue by the number of external buffers. Each parser slot records its current display
 * index. A display index is taken while it is flagged in use or while any parser slot still names
 * it. One lock serializes every operation.
 */
using System;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;


internal class RemappingIndexMap : IIndexMap
{
    private readonly object m_lock;
    private readonly int m_numExternalBuffers;
    private int[] m_indexMap;
    private bool[] m_displayQueueIndices;
    private IInstanceLogger m_logger;

    public RemappingIndexMap(int parserQueueLength, int numExternalBuffers, IInstanceLogger logger)
    {
        m_logger = logger;
        m_lock = new object();
        // With parserQueueLength 4 and numExternalBuffers 2, there are 6 display slots but only 4
        // parser entries.
        m_displayQueueIndices = new bool[parserQueueLength + numExternalBuffers];
        m_indexMap = new int[parserQueueLength];
        // Clear logs through m_logger, so the logger has to be assigned first.
        Clear();
        m_numExternalBuffers = numExternalBuffers;
    }

    public virtual int GetCurrentDisplayIndex(int parserIndex)
    {
        using (new AutoLock(m_lock))
        {
            return m_indexMap[parserIndex];
        }
    }

    public virtual int AcquireDisplayIndex(int parserIndex)
    {
        using (new AutoLock(m_lock))
        {
            // Dropping this slot's old mapping first lets its previous display index be picked
            // again by the scan below.
            m_indexMap[parserIndex] = -1;

            for (int i = 0; i < m_displayQueueIndices.Length; i++)
            {
                // First check that we don't already have that surface mapped
                if (Array.IndexOf(m_indexMap, i) == -1 && !m_displayQueueIndices[i])
                {
                    m_indexMap[parserIndex] = i;
                    m_displayQueueIndices[i] = true;
                    return i;
                }
            }
        }

        // The result is -1 when no display slot is free, and the parser slot is then left
        // unmapped.
        return -1;
    }

    public virtual void ReleaseDisplayIndex(int displayIndex)
    {
        using (new AutoLock(m_lock))
        {
            if (m_logger.IsDebugEnabled)
            {
                m_logger.TraceDebug("Recycling display index " + displayIndex);
                if (!m_displayQueueIndices[displayIndex])
                {
                    m_logger.TraceDebug("OOPS recycling display index not in use!");
                }
            }

            Module1.Assert(m_displayQueueIndices[displayIndex], "Attempted to recycle a frame not currently in use");
            // Only the flag is cleared. A parser slot still mapping this index keeps it out of
            // AcquireDisplayIndex until that slot acquires again or Clear runs.
            m_displayQueueIndices[displayIndex] = false;
        }
    }

    public virtual void Clear()
    {
        using (new AutoLock(m_lock))
        {
            m_logger.TraceDebug("Clearing index map");

            for (int i = 0; i < m_indexMap.Length; i++)
            {
                m_indexMap[i] = -1;
            }

            for (int i = 0; i < m_displayQueueIndices.Length; i++)
            {
                m_displayQueueIndices[i] = false;
            }
        }
    }

    public virtual int ParserQueueLength => m_indexMap.Length;

    public virtual int DisplayQueueLength => m_displayQueueIndices.Length;

    public virtual bool IsEmpty
    {
        get
        {
            using (new AutoLock(m_lock))
            {
                return Array.IndexOf(m_displayQueueIndices, true) == -1;
            }
        }
    }

    private bool IsMapped(int index)
    {
        return Array.IndexOf(m_indexMap, index) != -1;
    }
}
