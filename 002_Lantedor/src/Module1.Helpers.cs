/*
 * The helpers of Module1 that the built files call, as Module1.ThreadingAndModuleLoad.cs (left out of the build with
 * the rest of the C++ and Media SDK glue) holds them.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static string GetErrorString(mfxStatus status)
	{
		return StringTable.Get(status);
	}

	internal static void ThrowOnFailure(mfxStatus status)
	{
		// Negative mfxStatus values are errors, while zero and positive warnings such as
		// MFX_TASK_WORKING pass without throwing. For example, MFX_ERR_UNSUPPORTED throws with its
		// StringTable text.
		if (status < 0)
		{
			throw new InvalidOperationException(StringTable.Get(status));
		}
	}

	internal static void Assert([MarshalAs(UnmanagedType.U1)] bool condition, string message)
	{
	}
}
