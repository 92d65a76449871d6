/*
 * Supplies the helper routines a mixed native/managed decoder module relies on: pointer moves for
 * owning holders, Win32 critical sections, semaphores, events and threads mapped onto mfxStatus
 * codes, buffer id checks, and the module's load and unload bookkeeping. The synchronisation
 * wrappers read the first 8 bytes of each MSDK object as its native handle, so those objects must
 * hold a valid handle before any wait or signal. Loading increments a shared referenceCount. The
 * unload event or a failed load decrements it and runs the app exit callbacks, and only the last
 * reference also calls jir(). Failed statuses become InvalidOperationException with text from
 * StringTable.
 */
using d;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class Module1
{
	/// <summary>
	/// Stores the value read from _New_val into _Val and returns what _Val held before, so the
	/// caller takes over the old pointer; the two steps are plain reads and writes, not an atomic
	/// exchange.
	/// </summary>
	internal unsafe static std.avd* ExchangePointer(std.avd** _Val, std.avd** _New_val)
	{
		std.avd* result = *_Val;
		*_Val = *_New_val;
		return result;
	}

	/// <summary>
	/// The PassThrough and Load helpers return their argument, or the pointer it points to, with no
	/// change of ownership.
	/// </summary>
	internal unsafe static std.avd** PassThroughPointer(std.avd** _Val)
	{
		return _Val;
	}

	internal unsafe static ushort* PassThroughUShortPointer(ushort* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static ushort* LoadUShortPointer(ushort** _It)
	{
		return *_It;
	}

	internal unsafe static std.avd** PassThroughArgPointer(std.avd** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Placement forms return _Where unchanged because the caller already supplies the storage;
	/// size and tag only select the overload.
	/// </summary>
	internal unsafe static void* PlacementNew(ulong size, void* _Where, ao.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Every call yields MFX_ERR_UNSUPPORTED and handle is never written.
	/// </summary>
	internal unsafe static mfxStatus AllocFrame(SysMemFrameAllocator* allocator, void* mid, void** handle)
	{
		return mfxStatus.MFX_ERR_UNSUPPORTED;
	}

	internal unsafe static mfxStatus ValidateBufferId(SysMemBufferAllocator* allocator, void* mid)
	{
		mfxStatus result;
		// A buffer id is accepted only when it is non-null and its first four bytes equal a fixed
		// signature value; anything else, null included, yields MFX_ERR_INVALID_HANDLE.
		if (mid != null && 1179014466 == *(int*)mid)
		{
			result = mfxStatus.MFX_ERR_NONE;
		}
		else
		{
			result = mfxStatus.MFX_ERR_INVALID_HANDLE;
		}
		return result;
	}

	internal unsafe static mfxStatus FreeBuffer(SysMemBufferAllocator* allocator, void* mid)
	{
		mfxStatus result;
		// Applies the same check as ValidateBufferId before freeing, so a null or unrecognised
		// pointer is reported instead of being passed to free.
		if (mid != null && 1179014466 == *(int*)mid)
		{
			free(mid);
			result = mfxStatus.MFX_ERR_NONE;
		}
		else
		{
			result = mfxStatus.MFX_ERR_INVALID_HANDLE;
		}
		return result;
	}

	/// <summary>
	/// The holder's first 8 bytes store the owned pointer. TakePointer zeroes them after reading so
	/// the holder no longer releases it, while GetPointer leaves ownership where it is.
	/// </summary>
	internal unsafe static void** TakePointer(BaseFrameAllocator.axn* holder)
	{
		void** result = (void**)(*(long*)holder);
		*(long*)holder = 0L;
		return result;
	}

	internal unsafe static void** GetPointer(BaseFrameAllocator.axn* holder)
	{
		return (void**)(*(long*)holder);
	}

	/// <summary>
	/// Releases the current pointer only if it is non-null, then zeroes the slot, so a second reset
	/// does nothing.
	/// </summary>
	internal unsafe static void ResetPointer(BaseFrameAllocator.axn* holder)
	{
		void* pointer = (void*)(*(long*)holder);
		if (pointer != null)
		{
			ReleaseMemory(pointer);
		}
		*(long*)holder = 0L;
	}

	/// <summary>
	/// Overwrites the slot without releasing what was there; ReplacePointer is the variant that
	/// releases first.
	/// </summary>
	internal unsafe static BaseFrameAllocator.axn* SetPointer(BaseFrameAllocator.axn* holder, void** ptr)
	{
		*(long*)holder = (long)ptr;
		return holder;
	}

	/// <summary>
	/// Releases the previous non-null pointer before storing ptr, so the holder keeps at most one
	/// owned allocation.
	/// </summary>
	internal unsafe static void ReplacePointer(BaseFrameAllocator.axn* holder, void** ptr)
	{
		void* pointer = (void*)(*(long*)holder);
		if (pointer != null)
		{
			ReleaseMemory(pointer);
		}
		*(long*)holder = (long)ptr;
	}

	internal unsafe static void* PlacementNew(ulong size, void* _Where, ah.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// MSDKMutex is treated as a bare Win32 critical section. InitMutex must run before any lock
	/// call, and DestroyMutex only after the last unlock.
	/// </summary>
	internal unsafe static MSDKMutex* InitMutex(MSDKMutex* mutex)
	{
		InitializeCriticalSection((_RTL_CRITICAL_SECTION*)mutex);
		return mutex;
	}

	internal unsafe static void DestroyMutex(MSDKMutex* mutex)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)mutex);
	}

	/// <summary>
	/// EnterCriticalSection blocks until the section is acquired and reports no failure, so
	/// LockMutex and UnlockMutex always return MFX_ERR_NONE.
	/// </summary>
	internal unsafe static mfxStatus LockMutex(MSDKMutex* mutex)
	{
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)mutex);
		return mfxStatus.MFX_ERR_NONE;
	}

	internal unsafe static mfxStatus UnlockMutex(MSDKMutex* mutex)
	{
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)mutex);
		return mfxStatus.MFX_ERR_NONE;
	}

	/// <summary>
	/// Returns the raw Win32 result: nonzero when the section was entered, 0 when another thread
	/// owns it.
	/// </summary>
	internal unsafe static int TryLockMutex(MSDKMutex* mutex)
	{
		return TryEnterCriticalSection((_RTL_CRITICAL_SECTION*)mutex);
	}

	/// <summary>
	/// As in the event and thread wrappers, the handle is the first 8 bytes of the struct.
	/// </summary>
	internal unsafe static void CloseSemaphore(MSDKSemaphore* semaphore)
	{
		CloseHandle((void*)(*(long*)semaphore));
	}

	/// <summary>
	/// Raises the count by one; a zero result from ReleaseSemaphore, for example when the count is
	/// already at its maximum, becomes MFX_ERR_UNKNOWN.
	/// </summary>
	internal unsafe static mfxStatus SignalSemaphore(MSDKSemaphore* semaphore)
	{
		return (ReleaseSemaphore((void*)(*(long*)semaphore), 1, null) != 0) ? mfxStatus.MFX_ERR_NONE : mfxStatus.MFX_ERR_UNKNOWN;
	}

	internal unsafe static mfxStatus WaitSemaphore(MSDKSemaphore* semaphore)
	{
		// uint.MaxValue is INFINITE, so the wait has no limit; any result other than 0 (signalled)
		// maps to MFX_ERR_UNKNOWN.
		return (WaitForSingleObject((void*)(*(long*)semaphore), uint.MaxValue) != 0) ? mfxStatus.MFX_ERR_UNKNOWN : mfxStatus.MFX_ERR_NONE;
	}

	internal unsafe static void CloseEvent(MSDKEvent* evt)
	{
		CloseHandle((void*)(*(long*)evt));
	}

	internal unsafe static mfxStatus SignalEvent(MSDKEvent* evt)
	{
		return (SetEvent((void*)(*(long*)evt)) != 0) ? mfxStatus.MFX_ERR_NONE : mfxStatus.MFX_ERR_UNKNOWN;
	}

	internal unsafe static mfxStatus ResetEventState(MSDKEvent* evt)
	{
		return (ResetEvent((void*)(*(long*)evt)) != 0) ? mfxStatus.MFX_ERR_NONE : mfxStatus.MFX_ERR_UNKNOWN;
	}

	internal unsafe static mfxStatus WaitEvent(MSDKEvent* evt)
	{
		return (WaitForSingleObject((void*)(*(long*)evt), uint.MaxValue) != 0) ? mfxStatus.MFX_ERR_UNKNOWN : mfxStatus.MFX_ERR_NONE;
	}

	internal unsafe static mfxStatus WaitEventTimeout(MSDKEvent* evt, uint msec)
	{
		mfxStatus result;
		// Infinite waits are refused here with MFX_ERR_UNSUPPORTED; WaitEvent is the call for an
		// unbounded wait.
		if (uint.MaxValue == msec)
		{
			result = mfxStatus.MFX_ERR_UNSUPPORTED;
		}
		else
		{
			// WaitForSingleObject returns 0 when the event is signalled and 258 on timeout. For
			// example, with msec 100 and the event still unset after 100 ms the result is
			// MFX_TASK_WORKING, so the caller can poll again; abandoned or failed waits give
			// MFX_ERR_UNKNOWN.
			switch (WaitForSingleObject((void*)(*(long*)evt), msec))
			{
			case 0U:
				result = mfxStatus.MFX_ERR_NONE;
				break;
			case 258U:
				result = mfxStatus.MFX_TASK_WORKING;
				break;
			default:
				result = mfxStatus.MFX_ERR_UNKNOWN;
				break;
			}
		}
		return result;
	}

	internal unsafe static void CloseThread(MSDKThread* thread)
	{
		CloseHandle((void*)(*(long*)thread));
	}

	internal unsafe static mfxStatus WaitThread(MSDKThread* thread)
	{
		return (WaitForSingleObject((void*)(*(long*)thread), uint.MaxValue) != 0) ? mfxStatus.MFX_ERR_UNKNOWN : mfxStatus.MFX_ERR_NONE;
	}

	/// <summary>
	/// Uses the same mapping as WaitEventTimeout on a thread handle, which becomes signalled when
	/// the thread exits.
	/// </summary>
	internal unsafe static mfxStatus WaitThreadTimeout(MSDKThread* thread, uint msec)
	{
		mfxStatus result;
		if (uint.MaxValue == msec)
		{
			result = mfxStatus.MFX_ERR_UNSUPPORTED;
		}
		else
		{
			switch (WaitForSingleObject((void*)(*(long*)thread), msec))
			{
			case 0U:
				result = mfxStatus.MFX_ERR_NONE;
				break;
			case 258U:
				result = mfxStatus.MFX_TASK_WORKING;
				break;
			default:
				result = mfxStatus.MFX_ERR_UNKNOWN;
				break;
			}
		}
		return result;
	}

	internal static uint msdk_get_current_pid()
	{
		return GetCurrentProcessId();
	}

	internal unsafe static void* PlacementNew(ulong size, void* _Where, aa.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static void* PlacementNew(ulong size, void* _Where, v.__clr_placement_new_t tag)
	{
		return _Where;
	}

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

	internal static void ThrowOnFailure(int hresult)
	{
		// Any nonzero HRESULT throws, positive success codes such as S_FALSE included, and the
		// message is only the decimal value.
		if (hresult != 0)
		{
			throw new InvalidOperationException(hresult.ToString());
		}
	}

	internal static void Assert([MarshalAs(UnmanagedType.U1)] bool condition, string message)
	{
	}

	internal static void ThrowNestedException(Exception innerException, Exception nestedException)
	{
		// Raised when the cleanup after a failed load itself throws; the exception keeps both the
		// original and the cleanup exception.
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowLoadExceptionWithInner(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Handlers added here run when ModuleUninitializer raises unload; RegisterUnloadEvents adds
	/// OnUnloadEvent this way.
	/// </summary>
	internal static void RegisterUnloadHandler(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		return __scrt_native_dllmain_reason > 1u;
	}

	[SecuritySafeCritical]
	internal unsafe static int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeStartupActive()
	{
		// True when jhw() holds and domainFlag is false, or when jhx() holds, domainCleanupFlag is
		// false and native startup is still uninitialized.
		return jhw() && !domainFlag || jhx() && !domainCleanupFlag && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_uninitialized;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetInitializedFlag()
	{
		return initializedFlag;
	}

	/// <summary>
	/// Each of these setters returns one load or unload state field to its starting value.
	/// </summary>
	internal static void ResetLoadCount()
	{
		loadCount = 0;
	}

	internal static void ResetUnloadFlag()
	{
		unloadFlag = 0;
	}

	internal static void ClearRegisteredFlag()
	{
		registeredFlag = false;
	}

	internal static void ResetStartupProgress()
	{
		startupProgress = Progress.NotStarted;
	}

	internal static void ResetRegistrationProgress()
	{
		registrationProgress = Progress.NotStarted;
	}

	internal static void ResetUnloadProgress()
	{
		unloadProgress = Progress.NotStarted;
	}

	internal static void ResetShutdownProgress()
	{
		shutdownProgress = Progress.NotStarted;
	}

	[SecuritySafeCritical]
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* support)
	{
		// The stage message is stored in the support handle before the step runs, so a failure
		// read back through ReadHandleMessage names this stage.
		SetHandleMessage((NativeHandle*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		jia();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(LanguageSupport* support)
	{
		SetHandleMessage((NativeHandle*)support, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUnloadHandler(OnUnloadEvent);
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	[SecurityCritical]
	internal unsafe static int RunExitCallbacks(void* cookie)
	{
		// The order matters. Per-domain exit callbacks run first. Native CRT teardown runs only if
		// native startup completed, and it resets the startup state so a later load can initialise
		// again.
		_exit_callback();
		domainFlag = false;
		if (nativeStartupDone)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_uninitialized;
			nativeStartupDone = false;
		}
		domainCleanupFlag = false;
		return 0;
	}

	[SecurityCritical]
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnUnloadEvent(object sender, EventArgs e)
	{
		// Runs at most once per load: loadCount must be nonzero, and the Interlocked.Exchange on
		// unloadFlag lets only the first unload event through. For example, with referenceCount at
		// 2 the handler decrements it to 1, runs the app exit callbacks and skips jir().
		if (loadCount != 0 && Interlocked.Exchange(ref unloadFlag, 1) == 0)
		{
			bool lastReference = Interlocked.Decrement(ref referenceCount) == 0;
			RunAppExitCallback();
			if (lastReference)
			{
				jir();
			}
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void FinalizeOnFailure(LanguageSupport* support, Exception innerException)
	{
		try
		{
			// Undoes the increment made in LoadModuleInternal and always runs the app exit
			// callbacks; only the last reference also calls jir(). Any exception here is rethrown
			// together with the original load failure.
			if (Interlocked.Decrement(ref referenceCount) == 0)
			{
				RunAppExitCallback();
				jir();
			}
			else
			{
				RunAppExitCallback();
			}
		}
		catch (Exception obj)
		{
			ThrowNestedException(innerException, obj);
		}
	}

	[SecurityCritical]
	internal unsafe static LanguageSupport* InitHandleSlot(LanguageSupport* support)
	{
		AllocHandle((NativeHandle*)support);
		return support;
	}

	[SecurityCritical]
	internal unsafe static void FreeHandleSlot(LanguageSupport* support)
	{
		FreeHandle((NativeHandle*)support);
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void LoadModuleInternal(LanguageSupport* support)
	{
		bool flag = false;
		// The increment sits in the finally of an empty try inside a constrained region, so it
		// cannot be cut off between incrementing and setting flag; flag then tells the catch
		// whether a decrement is owed.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleMessage((NativeHandle*)support, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref referenceCount);
				flag = true;
			}
			jio(support);
		}
		catch (Exception obj)
		{
			if (flag)
			{
				FinalizeOnFailure(support, obj);
			}
			// Always rethrows as ModuleLoadException carrying the last stage message set on the
			// handle.
			ThrowLoadExceptionWithInner(ReadHandleMessage((NativeHandle*)support), obj);
		}
	}

	[SecuritySafeCritical]
	internal unsafe static string ReadHandleMessage(NativeHandle* handle)
	{
		// The slot holds a GCHandle stored as a 64-bit value; AllocHandle must have run first,
		// since a zero slot does not convert back to a GCHandle.
		return (string)GCHandle.FromIntPtr(new IntPtr(*(long*)handle)).Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static NativeHandle* SetHandleMessage(NativeHandle* handle, string t)
	{
		GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
		gcHandle.Target = t;
		return handle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(NativeHandle* handle)
	{
		// Frees the GCHandle and zeroes the slot; after this, reading or setting the message on
		// the same handle is no longer valid.
		GCHandle.FromIntPtr(new IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static NativeHandle* AllocHandle(NativeHandle* handle)
	{
		*(long*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
		return handle;
	}

	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
	{
		// Widens count to ulong and forwards it to the other overload.
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static ValueType GetFutureHandleValue()
	{
		// A null futureHandle means no GCHandle is stored; otherwise the raw value is turned back
		// into a GCHandle and returned boxed.
		if (futureHandle == null)
		{
			return null;
		}
		return GCHandle.FromIntPtr(new IntPtr(futureHandle));
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void SetFutureHandleValue(object value)
	{
		futureHandle = null;
		jje(value);
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsFutureAllocated()
	{
		return jjf() != null;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnsureFuture()
	{
		// Reference counted. The first call allocates the lock object and resets futureCount, and
		// every call adds one. For example, two calls leave futureCount at 2, and two
		// DecrementFutureRef calls bring it back to 0, which triggers jjg().
		if (!IsFutureAllocated())
		{
			SetFutureHandleValue(new object());
			futureCount = 0;
		}
		futureCount++;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void DecrementFutureRef()
	{
		futureCount--;
		if (futureCount == 0)
		{
			jjg();
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void LockFuture()
	{
		// Locks the object returned by jjf(). LockFuture and UnlockFuture must be paired on the
		// same thread, and the Try variants skip both when no object exists.
		Monitor.Enter(jjf());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void UnlockFuture()
	{
		Monitor.Exit(jjf());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryLockFuture()
	{
		bool result = false;
		if (IsFutureAllocated())
		{
			LockFuture();
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryUnlockFuture()
	{
		bool result = false;
		if (IsFutureAllocated())
		{
			UnlockFuture();
			result = true;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitFutureCounter()
	{
		EnsureFuture();
		return IsFutureAllocated();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseFutureRef()
	{
		DecrementFutureRef();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (InitFutureCounter() == flag)
		{
			// The 256 bytes hold 32 eight-byte function pointers, matching atExitListSize; begin
			// and end start equal, meaning an empty list. The pointer is kept encoded with
			// EncodePointer, and 1 is returned only when the counter object exists.
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			atExitBegin = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			atExitEnd = atExitBegin;
			atExitListSize = 32uL;
			result = 1;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (InitFutureCounter() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		// Unlike _initatexit_m, this returns 1 even when setup was skipped.
		return 1;
	}

	internal unsafe static void TidyFacetRegistry(std._Fac_tidy_reg_t* registry)
	{
		// Walks the singly linked list from facetNodeHead, where each node's first 8 bytes point
		// to the next node. The head is advanced before the node is destroyed and its 16 bytes
		// deleted, so the list never points at freed memory.
		if (facetNodeHead != null)
		{
			do
			{
				std._Fac_node* ptr = facetNodeHead;
				facetNodeHead = (std._Fac_node*)(*(long*)facetNodeHead);
				jjr(ptr);
				@delete(ptr, 16uL);
			}
			while (facetNodeHead != null);
		}
	}

	internal unsafe static void* DestroyFacetNode(std._Fac_node* node, uint flags)
	{
		jjr(node);
		// Bit 0 of flags asks for the node's 16 bytes to be deleted as well; otherwise only jjr
		// runs and the caller keeps the memory.
		if ((flags & 1) != 0)
		{
			@delete(node, 16uL);
		}
		return node;
	}

	internal unsafe static void RegisterAtExitHook()
	{
		_atexit_m(&FacetAtExitCallback);
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		// methodToken carries a metadata method token, not a callable address; it is resolved in
		// this module and the method's native entry point is returned.
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
