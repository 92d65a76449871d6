/*
 * Owning wrappers for a logger, a BlockingCollection of ints and a MemoryPressure. Each reset
 * disposes the current object before storing a different one, and does nothing when handed the
 * object it already holds, so a held object is never disposed. LoggerHandle can also hand
 * ownership out through release or op_Assign.
 */
using Lantedor.Diagnostics.Logging;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace msclr
{
	internal class LoggerHandle : IDisposable
	{
		private ILogger m_handle;

		public LoggerHandle(ILogger _ptr)
		{
			m_handle = _ptr;
		}

		public LoggerHandle()
		{
			m_handle = null;
		}

		[SpecialName]
		public LoggerHandle op_Assign(LoggerHandle _right)
		{
			// Takes ownership from _right by clearing its field first, so _right will not dispose
			// the logger later. reset then disposes what this handle held, unless it is the same
			// instance.
			ILogger handle = _right.m_handle;
			_right.m_handle = null;
			reset(handle);
			return this;
		}

		public ILogger GetLogger()
		{
			return m_handle;
		}

		public void reset(ILogger _new_ptr)
		{
			ILogger handle = m_handle;
			if (handle != _new_ptr)
			{
				if (handle != null)
				{
					handle.Dispose();
				}
				m_handle = _new_ptr;
			}
		}

		/// <summary>
		/// Gives up ownership without disposing; the caller becomes responsible for the returned
		/// logger.
		/// </summary>
		public ILogger release()
		{
			ILogger handle = m_handle;
			m_handle = null;
			return handle;
		}

		private void DisposeHandle()
		{
			ILogger handle = m_handle;
			if (handle != null)
			{
				handle.Dispose();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool valid()
		{
			return m_handle != null;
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
	internal class BlockingQueueHandle : IDisposable
	{
		private BlockingCollection<int> m_handle;

		public BlockingQueueHandle()
		{
			m_handle = null;
		}

		[SpecialName]
		public BlockingCollection<int> op_MemberSelection()
		{
			// Returns the collection without transferring ownership; it is null until reset is
			// called.
			return m_handle;
		}

		public void reset(BlockingCollection<int> _new_ptr)
		{
			BlockingCollection<int> handle = m_handle;
			if (handle != _new_ptr)
			{
				if (handle != null)
				{
					handle.Dispose();
				}
				m_handle = _new_ptr;
			}
		}

		private void DisposeHandle()
		{
			BlockingCollection<int> handle = m_handle;
			if (handle != null)
			{
				handle.Dispose();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool valid()
		{
			return m_handle != null;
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
	internal class MemoryPressureHandle : IDisposable
	{
		private MemoryPressure m_handle;

		public MemoryPressureHandle()
		{
			m_handle = null;
		}

		/// <summary>
		/// Replacing the MemoryPressure disposes the old one, which withdraws its pressure; the new
		/// object's pressure was already added by its constructor.
		/// </summary>
		public void reset(MemoryPressure _new_ptr)
		{
			MemoryPressure handle = m_handle;
			if (handle != _new_ptr)
			{
				if (handle != null)
				{
					handle.Dispose();
				}
				m_handle = _new_ptr;
			}
		}

		private void DisposeHandle()
		{
			MemoryPressure handle = m_handle;
			if (handle != null)
			{
				handle.Dispose();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool valid()
		{
			return m_handle != null;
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
}
