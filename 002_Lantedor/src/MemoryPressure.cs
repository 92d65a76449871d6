/*
 * Reports bytesAllocated bytes of unmanaged memory to the garbage collector for as long as this
 * object is held, and withdraws exactly that amount when Dispose is called.
 */
using System;
using System.Runtime.InteropServices;

internal class MemoryPressure : IDisposable
{
	private long m_bytesAllocated;

	public MemoryPressure(long bytesAllocated)
	{
		this.m_bytesAllocated = bytesAllocated;
		GC.AddMemoryPressure(bytesAllocated);
	}

	private void ReleasePressure()
	{
		GC.RemoveMemoryPressure(m_bytesAllocated);
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing && m_bytesAllocated > 0)
		{
			GC.RemoveMemoryPressure(m_bytesAllocated);
			m_bytesAllocated = 0;
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
