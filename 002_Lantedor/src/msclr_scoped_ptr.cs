/*
 * Two single-owner holders. Each keeps one disposable object, disposes it when a different one is
 * set or when the holder is disposed, and hands it off undisposed through release.
 * AutoDisposeHandle takes any IDisposable and can take over another holder's object;
 * DecodeSessionHandle holds a DecodeSession and can report whether it is empty.
 */
using System;
using System.Runtime.InteropServices;

using Lantedor.QuickSync;

internal class AutoDisposeHandle : IDisposable
{
    private IDisposable m_handle;

    public AutoDisposeHandle(IDisposable ptr)
    {
        m_handle = ptr;
    }

    public AutoDisposeHandle()
    {
        m_handle = null;
    }

    /// <summary>
    /// Clearing right first means only this holder owns the object afterwards, so disposing right
    /// later won't touch it; this holder's previous object is disposed by reset.
    /// </summary>
    public AutoDisposeHandle op_Assign(AutoDisposeHandle right)
    {
        IDisposable handle = right.m_handle;
        right.m_handle = null;
        reset(handle);
        return this;
    }

    public void reset(IDisposable newPtr)
    {
        IDisposable current = m_handle;
        // Setting the object already held does nothing, which keeps reset from disposing the
        // object it is about to keep.
        if (current != newPtr)
        {
            if (current != null)
            {
                current.Dispose();
            }
            m_handle = newPtr;
        }
    }

    /// <summary>
    /// The caller takes over disposal, and the holder is left empty.
    /// </summary>
    public IDisposable release()
    {
        IDisposable handle = m_handle;
        m_handle = null;
        return handle;
    }

    private void DisposeHandle()
    {
        IDisposable handle = m_handle;
        if (handle != null)
        {
            handle.Dispose();
        }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            DisposeHandle();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

internal class DecodeSessionHandle : IDisposable
{
    private DecodeSession m_handle;

    public DecodeSessionHandle()
    {
        m_handle = null;
    }

    public DecodeSession get()
    {
        return m_handle;
    }

    public DecodeSession op_MemberSelection()
    {
        return m_handle;
    }

    /// <summary>
    /// True when no session is held; Flush in the decoder uses it to skip decoding.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool op_LogicalNot()
    {
        return m_handle == null;
    }

    public void reset(DecodeSession newPtr)
    {
        DecodeSession current = m_handle;
        if (current != newPtr)
        {
            if (current != null)
            {
                current.Dispose();
            }
            m_handle = newPtr;
        }
    }

    public DecodeSession release()
    {
        DecodeSession handle = m_handle;
        m_handle = null;
        return handle;
    }

    private void DisposeHandle()
    {
        DecodeSession handle = m_handle;
        if (handle != null)
        {
            handle.Dispose();
        }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            DisposeHandle();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
