/*
 * Tracks in-use slots when the display index is always the parser index, so no translation table
 * is kept. Acquire claims a slot and returns its own number, or -1 if the slot is already claimed.
 * Release and clear only reset flags, all under one lock.
 */
using System;

internal class SimpleIndexMap : IIndexMap
{
    public SimpleIndexMap(int length)
    {
        m_indices = new bool[length];
        m_lock = new object();
    }
    public virtual int GetCurrentDisplayIndex(int parserIndex)
    {
        return parserIndex;
    }
    public virtual int AcquireDisplayIndex(int parserIndex)
    {
        using (new AutoLock(m_lock))
        {
            // A second acquire of the same slot before it is released fails with -1, so one slot
            // is not handed out twice.
            if (m_indices[parserIndex])
            {
                return -1;
            }

            m_indices[parserIndex] = true;
        }

        return parserIndex;
    }

    public virtual void ReleaseDisplayIndex(int displayIndex)
    {
        using (new AutoLock(m_lock))
        {
            // There is no in-use check here, so releasing a slot that is already free just leaves
            // it false.
            m_indices[displayIndex] = false;
        }
    }

    public virtual void Clear()
    {
        using (new AutoLock(m_lock))
        {
            for (int i = 0; i < m_indices.Length; i++)
            {
                m_indices[i] = false;
            }
        }
    }

    public virtual int ParserQueueLength
    {
        get
        {
            using (new AutoLock(m_lock))
            {
                return m_indices.Length;
            }
        }
    }

    public virtual int DisplayQueueLength
    {
        get
        {
            using (new AutoLock(m_lock))
            {
                return m_indices.Length;
            }
        }
    }

    public virtual bool IsEmpty
    {
        get
        {
            using (new AutoLock(m_lock))
            {
                return Array.IndexOf(m_indices, true) == -1;
            }
        }
    }

    private object m_lock;
    private bool[] m_indices;
}
