/*
 * Owns an AutoDisposeHandle and disposes it, and so the object it holds, when disposed directly;
 * Stop has an empty body and the finalizer path does nothing.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Common;

namespace Lantedor.QuickSync
{
	class TraceStopWatch: IDisposable
	{
		private readonly AutoDisposeHandle m_trace = new AutoDisposeHandle();

		public void Stop()
		{
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				m_trace.Dispose();
			}
		}

		public void Dispose() 
        {
          Dispose(true);
          GC.SuppressFinalize(this);
        }
	}
}
