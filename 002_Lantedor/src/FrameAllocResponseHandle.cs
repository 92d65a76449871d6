/*
 * Owns at most one native mfxFrameAllocResponse and deletes it as a 32-byte block whenever it is
 * replaced, reset or disposed. GetPointer and op_MemberSelection lend the pointer without giving
 * up ownership, so callers must not delete it themselves.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal class FrameAllocResponseHandle : IDisposable
{
	private unsafe mfxFrameAllocResponse* m_native_ptr;

	public unsafe FrameAllocResponseHandle()
	{
		this.m_native_ptr = null;
	}

	[SpecialName]
	public unsafe FrameAllocResponseHandle op_Assign(mfxFrameAllocResponse* ptr)
	{
		Module1.delete(this.m_native_ptr, 32uL);
		this.m_native_ptr = ptr;
		return this;
	}

	private void DestroyHandle()
	{
		reset();
	}

	private void FinalizeHandle()
	{
		reset();
	}

	public unsafe void reset()
	{
		Module1.delete(m_native_ptr, 32uL);
		m_native_ptr = null;
	}

	/// <summary>
	/// Deletes the current response before taking ptr; passing null leaves the handle empty.
	/// </summary>
	public unsafe void reset(mfxFrameAllocResponse* ptr)
	{
		Module1.delete(this.m_native_ptr, 32uL);
		this.m_native_ptr = ptr;
	}

	public unsafe mfxFrameAllocResponse* GetPointer()
	{
		return m_native_ptr;
	}

	[SpecialName]
	public unsafe static mfxFrameAllocResponse* op_MemberSelection(FrameAllocResponseHandle sptr)
	{
		return sptr.m_native_ptr;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		reset();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
