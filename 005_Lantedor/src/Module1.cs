/*
 * Declares native functions with CUDA driver and runtime, CUVID parser and decoder, NvAPI and C
 * runtime signatures, and wraps them in static helpers that work on raw pointers to native
 * structures. Most helpers treat the first eight bytes of the structure they receive as one slot
 * holding either a native buffer pointer or a GCHandle value, so the init, read and free calls for
 * one structure must act on the same slot in that order. Status codes from the native calls go to
 * ThrowOnCudaError, ThrowOnFailure and LogOnFailure, which turn nonzero codes into exceptions or
 * error log entries. Module start-up and unload share the counter abq: InitializeLanguageSupport
 * raises it, and DomainUnload and Cleanup lower it and call ant only when it reaches zero. The
 * exit lists set up by _initatexit_m and _initatexit_app_domain are only allocated after
 * InitializeLock has added a reference to the shared lock object counted in lockDepth.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Lantedor.Diagnostics.Logging;

internal partial class Module1
{
    /// <summary>
    /// [FixedAddressValueType] keeps each of these statics at one address for its lifetime, so
    /// native code can hold a pointer to it. unloadHandled is 0 until DomainUnload swaps in 1 with
    /// Interlocked.Exchange; only the caller that sees the old 0 does the unload work, so a second
    /// unload event does nothing until ResetUnloadHandled sets it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int unloadHandled;

    /// <summary>
    /// Progress marker that ResetDllMainProgress sets back to zero; the thread-attach,
    /// thread-detach and process-detach markers below are cleared the same way by their own Reset
    /// methods.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress dllMainProgress;

    [FixedAddressValueType]
    internal static b.Progress threadAttachProgress;

    /// <summary>
    /// DomainUnload does nothing while this count is 0, whatever unloadHandled holds;
    /// ResetUnloadRegistrations sets it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int unloadRegistrations;

    /// <summary>
    /// Flag that ResetManagedStartup sets back to false.
    /// </summary>
    [FixedAddressValueType]
    internal static bool isManagedStartup;

    [FixedAddressValueType]
    internal static b.Progress threadDetachProgress;

    [FixedAddressValueType]
    internal static b.Progress processDetachProgress;

    /// <summary>
    /// End cursor of the per-domain exit list; _initatexit_app_domain sets it equal to the begin
    /// pointer, so a freshly set up list holds no entries.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw GCHandle value; GetValueHandle returns null while this is null, and SetValueHandle
    /// clears it before calling aog.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static void* valueHandle;

    /// <summary>
    /// Number of references added through AddLockReference and not yet released;
    /// ReleaseLockReference calls aoi when it drops back to zero.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockDepth;

    /// <summary>
    /// Capacity of the per-domain exit list in entries: 32, from the 256-byte block allocated in
    /// _initatexit_app_domain at eight bytes per function pointer.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Begin pointer of the per-domain exit list, stored in EncodePointer form, so it has to go
    /// through DecodePointer before it can be dereferenced.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitbegin_app_domain;


    /// <summary>
    /// Kernel32 pair: EncodePointer turns a pointer into an encoded value and DecodePointer turns
    /// it back; the exit-list pointers in this class are stored encoded. The reliability contract
    /// lets them be called inside constrained execution regions.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Marked as implemented in unmanaged code; InitCharBuffer and InitWideCharBuffer store its
    /// result in their slot, and FreeCharBuffer and FreeWideCharBuffer give it back through
    /// DeleteArray(void*).
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateArray(ulong p0);

    /// <summary>
    /// In the CUDA declarations, functions returning cudaError_enum pair with the cudaError_enum
    /// overloads of ThrowOnCudaError and ThrowOnFailure, and functions returning cudaError pair
    /// with the cudaError overloads. Device memory addresses travel as ulong, not as pointers.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuvidCtxLockCreate(_CUcontextlock_st** p0, CUctx_st* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern cudaError_enum cuCtxSynchronize();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaGetDeviceProperties(cudaDeviceProp* p0, int p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuDeviceGet(int* p0, int p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuDeviceGetCount(int* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuDeviceTotalMem_v2(ulong* p0, int p1);

    /// <summary>
    /// Writes the device name into the caller's sbyte buffer; the second argument is that buffer's
    /// length in bytes and the third the device ordinal.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuDeviceGetName(sbyte* p0, int p1, int p2);

    /// <summary>
    /// Copies device memory to the host: host destination pointer first, device source address as
    /// ulong, then the byte count.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuMemcpyDtoH_v2(void* p0, ulong p1, ulong p2);

    /// <summary>
    /// Two-dimensional copy into a CUDA array: destination array, x and y offsets, source pointer,
    /// source pitch, row width in bytes, row count, then copy kind.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaMemcpy2DToArray(cudaArray* p0, ulong p1, ulong p2, void* p3, ulong p4, ulong p5, ulong p6, cudaMemcpyKind p7);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaGraphicsUnmapResources(int p0, cudaGraphicsResource** p1, CUstream_st* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaGraphicsSubResourceGetMappedArray(cudaArray** p0, cudaGraphicsResource* p1, uint p2, uint p3);

    /// <summary>
    /// Resources mapped here stay mapped until cudaGraphicsUnmapResources; arrays obtained through
    /// cudaGraphicsSubResourceGetMappedArray are only valid between the two calls.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaGraphicsMapResources(int p0, cudaGraphicsResource** p1, CUstream_st* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaGraphicsUnregisterResource(cudaGraphicsResource* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaFree(void* p0);

    /// <summary>
    /// Writes both the allocated pointer and the row pitch in bytes; rows are then addressed by
    /// pitch, which can be larger than the requested width.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaMallocPitch(void** p0, ulong* p1, ulong p2, ulong p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaGraphicsResourceSetMapFlags(cudaGraphicsResource* p0, uint p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaGraphicsD3D9RegisterResource(cudaGraphicsResource** p0, IDirect3DResource9* p1, uint p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuModuleLoad(CUmod_st** p0, sbyte* p1);

    /// <summary>
    /// JIT options are given as a count followed by two parallel arrays, one of option ids and one
    /// of their values.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuModuleLoadDataEx(CUmod_st** p0, void* p1, uint p2, CUjit_option_enum* p3, void** p4);

    /// <summary>
    /// Launch arguments in order: grid size x, y, z, block size x, y, z, dynamic shared memory
    /// bytes, stream, kernel parameter array and extra array.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuLaunchKernel(CUfunc_st* p0, uint p1, uint p2, uint p3, uint p4, uint p5, uint p6, uint p7, CUstream_st* p8, void** p9, void** p10);

    /// <summary>
    /// Host-to-device copy: device destination address as ulong first, then host source pointer and
    /// byte count.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuMemcpyHtoD_v2(ulong p0, void* p1, ulong p2);

    /// <summary>
    /// Writes the device address and the byte size of a named module global; GetCudaDevicePtr
    /// reaches this kind of lookup through modGetCudaDevicePtr.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuModuleGetGlobal_v2(ulong* p0, ulong* p1, CUmod_st* p2, sbyte* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuCtxSetCurrent(CUctx_st* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaD3D9SetDirect3DDevice(IDirect3DDevice9* p0, int p1);

    /// <summary>
    /// Creates a context with the given flags on the given device ordinal and writes its handle
    /// through the first argument.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuCtxCreate_v2(CUctx_st** p0, uint p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuDeviceGetAttribute(int* p0, CUdevice_attribute_enum p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaD3D9GetDevice(int* p0, sbyte* p1);

    /// <summary>
    /// The CUDA driver API requires cuInit before any other driver call in the process.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern cudaError_enum cuInit(uint p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuCtxDestroy_v2(CUctx_st* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuModuleGetTexRef(CUtexref_st** p0, CUmod_st* p1, sbyte* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuModuleGetFunction(CUfunc_st** p0, CUmod_st* p1, sbyte* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuModuleUnload(CUmod_st* p0);

    /// <summary>
    /// Push and pop work on the calling thread's stack of current contexts, so each push needs a
    /// matching pop on the same thread.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuCtxPopCurrent_v2(CUctx_st** p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuCtxPushCurrent_v2(CUctx_st* p0);

    /// <summary>
    /// The NvAPI functions are marked as implemented in unmanaged code and report through
    /// _NvAPI_Status; NvAPI_Initialize has to succeed before the others, and NvAPI_Unload ends
    /// their use.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GPU_GetMemoryInfo(NvPhysicalGpuHandle__* p0, NV_DISPLAY_DRIVER_MEMORY_INFO_V3* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GPU_GetBusSlotId(NvPhysicalGpuHandle__* p0, uint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GPU_GetBusId(NvPhysicalGpuHandle__* p0, uint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_SYS_GetDriverAndBranchVersion(uint* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GetLogicalGPUFromPhysicalGPU(NvPhysicalGpuHandle__* p0, NvLogicalGpuHandle__** p1);

    /// <summary>
    /// Fills the caller's handle array and writes how many physical GPUs were found.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_EnumPhysicalGPUs(NvPhysicalGpuHandle__** p0, uint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GetErrorMessage(_NvAPI_Status p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GetAssociatedNvidiaDisplayName(NvDisplayHandle__* p0, sbyte* p1);

    /// <summary>
    /// Enumerates display handles by index, starting at 0 and rising one step per call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_EnumNvidiaDisplayHandle(uint p0, NvDisplayHandle__** p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GetLogicalGPUFromDisplay(NvDisplayHandle__* p0, NvLogicalGpuHandle__** p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GetPhysicalGPUsFromDisplay(NvDisplayHandle__* p0, NvPhysicalGpuHandle__** p1, uint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GPU_GetGPUType(NvPhysicalGpuHandle__* p0, _NV_GPU_TYPE* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GPU_GetDynamicPstatesInfoEx(NvPhysicalGpuHandle__* p0, NV_GPU_DYNAMIC_PSTATES_INFO_EX* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern _NvAPI_Status NvAPI_Initialize();

    /// <summary>
    /// Counterpart of AllocateArray used by FreeCharBuffer and FreeWideCharBuffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteArray(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    /// <summary>
    /// Native copy and destroy for exception_ptr values, reached through CopyExceptionPtr and
    /// DestroyExceptionPtr.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrDestroy(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteArray(void* p0, ulong p1);

    /// <summary>
    /// Sized delete; DeleteParserHandle passes 8, the size of the one-slot ParserHandle.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, ulong p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern cudaError_enum cuMemFree_v2(ulong p0);

    /// <summary>
    /// Writes the new device address into a ulong; cuMemFree_v2 takes that same ulong value back.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuMemAlloc_v2(ulong* p0, ulong p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuStreamSynchronize(CUstream_st* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuStreamDestroy_v2(CUstream_st* p0);

    /// <summary>
    /// A stream created here is the handle that the async copy functions and cuStreamSynchronize
    /// take; cuStreamDestroy_v2 releases it.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuStreamCreate(CUstream_st** p0, uint p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fclose(_iobuf* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong fread(void* p0, ulong p1, ulong p2, _iobuf* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ftell(_iobuf* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fseek(_iobuf* p0, int p1, int p2);

    /// <summary>
    /// C runtime open call: it writes the FILE pointer through the first argument and returns 0 on
    /// success.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fopen_s(_iobuf** p0, sbyte* p1, sbyte* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseString(sbyte* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    /// <summary>
    /// Single-argument native allocation; AllocateBytes uses it for every size, while
    /// AllocateChars, AllocateRaw and AllocateApplications use it only for sizes 1 to 4095.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong p0);

    /// <summary>
    /// memmove copies correctly even when source and destination ranges overlap, which is why
    /// MoveChars uses it.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FreeLibrary(HINSTANCE__* p0);

    /// <summary>
    /// Each successful LoadLibraryW or LoadLibraryExW call raises the library's load count, which
    /// one FreeLibrary call lowers again.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HINSTANCE__* LoadLibraryW(char* p0);

    /// <summary>
    /// The async copies take the stream last and may return before the copy finishes, so host
    /// memory passed in must stay valid until that stream is synchronized.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaMemcpy2DToArrayAsync(cudaArray* p0, ulong p1, ulong p2, void* p3, ulong p4, ulong p5, ulong p6, cudaMemcpyKind p7, CUstream_st* p8);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuMemcpy2DAsync_v2(CUDA_MEMCPY2D_st* p0, CUstream_st* p1);

    /// <summary>
    /// The last argument is the element size in bytes; the pitch is written through the second
    /// argument.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuMemAllocPitch_v2(ulong* p0, ulong* p1, ulong p2, ulong p3, uint p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern cudaError cudaDestroyTextureObject(ulong p0);

    /// <summary>
    /// Texture objects are plain ulong handles; each one created here is released by passing the
    /// same value to cudaDestroyTextureObject.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError cudaCreateTextureObject(ulong* p0, cudaResourceDesc* p1, cudaTextureDesc* p2, cudaResourceViewDesc* p3);

    /// <summary>
    /// Builds a channel descriptor from the bit widths of the x, y, z and w components plus the
    /// format kind.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern cudaChannelFormatDesc cudaCreateChannelDesc(int p0, int p1, int p2, int p3, cudaChannelFormatKind p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuMemcpyHtoDAsync_v2(ulong p0, void* p1, ulong p2, CUstream_st* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuMemcpyDtoHAsync_v2(void* p0, ulong p1, ulong p2, CUstream_st* p3);

    /// <summary>
    /// Enumerates applications of a profile starting at the given index; the count pointer carries
    /// the array capacity in and the number written back out, and GetApplication indexes such an
    /// array.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_EnumApplications(NvDRSSessionHandle__* p0, NvDRSProfileHandle__* p1, uint p2, uint* p3, _NVDRS_APPLICATION_V4* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_CreateApplication(NvDRSSessionHandle__* p0, NvDRSProfileHandle__* p1, _NVDRS_APPLICATION_V4* p2);

    /// <summary>
    /// Returns a pointer to the calling thread's errno value.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int* _errno();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo();

    /// <summary>
    /// DRS changes made with CreateProfile, SetSetting or CreateApplication are only persisted once
    /// NvAPI_DRS_SaveSettings succeeds on the same session.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_SaveSettings(NvDRSSessionHandle__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_SetSetting(NvDRSSessionHandle__* p0, NvDRSProfileHandle__* p1, _NVDRS_SETTING_V1* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_CreateProfile(NvDRSSessionHandle__* p0, _NVDRS_PROFILE_V1* p1, NvDRSProfileHandle__** p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wcscpy_s(char* p0, ulong p1, char* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_GetProfileInfo(NvDRSSessionHandle__* p0, NvDRSProfileHandle__* p1, _NVDRS_PROFILE_V1* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_GetBaseProfile(NvDRSSessionHandle__* p0, NvDRSProfileHandle__** p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_FindProfileByName(NvDRSSessionHandle__* p0, ushort* p1, NvDRSProfileHandle__** p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_LoadSettings(NvDRSSessionHandle__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_DestroySession(NvDRSSessionHandle__* p0);

    /// <summary>
    /// Writes a new DRS session handle through its argument; CreateDrsSession points that argument
    /// at the first slot of an NvAPISession.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DRS_CreateSession(NvDRSSessionHandle__** p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern _NvAPI_Status NvAPI_Unload();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HINSTANCE__* LoadLibraryExW(char* p0, void* p1, uint p2);

    /// <summary>
    /// Returns a static C string for a runtime error code; GetCudaErrorString(cudaError) turns it
    /// into a .NET string.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* cudaGetErrorString(cudaError p0);

    /// <summary>
    /// Used by GetWideCharCount with a null output buffer and zero output size, so that the call
    /// only reports a count.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuvidUnmapVideoFrame64(void* p0, ulong p1);

    /// <summary>
    /// A frame mapped here stays mapped until cuvidUnmapVideoFrame64 is called with the same
    /// decoder and address.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuvidMapVideoFrame64(void* p0, int p1, ulong* p2, uint* p3, _CUVIDPROCPARAMS* p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuvidDecodePicture(void* p0, _CUVIDPICPARAMS* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuvidDestroyDecoder(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuvidCreateDecoder(void** p0, _CUVIDDECODECREATEINFO* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuvidDestroyVideoParser(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuvidParseVideoData(void* p0, _CUVIDSOURCEDATAPACKET* p1);

    /// <summary>
    /// Creates a video parser from the given parameters; the callbacks OnSequenceCallback,
    /// OnDecodePictureCallback and OnDisplayPictureCallback expect their user data pointer to be a
    /// ParserHandle.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe cudaError_enum cuvidCreateVideoParser(void** p0, _CUVIDPARSERPARAMS* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    /// <summary>
    /// Called by ExitCallback, and only when abs is set.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception_context();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception();

    /// <summary>
    /// Hands the exception_ptr to the native destroy routine; the storage at self is not released
    /// here.
    /// </summary>
    internal unsafe static void DestroyExceptionPtr(std.exception_ptr* self)
    {
        __ExceptionPtrDestroy((void*)self);
    }

    /// <summary>
    /// Copies _Rhs into self through the native routine and returns self so the result can be used
    /// like an assignment result.
    /// </summary>
    [SpecialName]
    internal unsafe static std.exception_ptr* CopyExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }

    /// <summary>
    /// Copies the parent container's first eight-byte slot into the iterator, or stores zero when
    /// there is no parent.
    /// </summary>
    internal unsafe static void InitIteratorBase(std._Iterator_base12* self, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(long*)self = *(long*)_Parent;
        }
        else
        {
            *(long*)self = 0L;
        }
    }

    /// <summary>
    /// Reads the buffer pointer and zeroes the slot, so ownership passes to the caller and a later
    /// FreeCharBuffer on this block no longer refers to that buffer.
    /// </summary>
    internal unsafe static sbyte* TakeCharBuffer(msclr.interop.details.bu* self)
    {
        long result = *(long*)self;
        *(long*)self = 0L;
        return (sbyte*)result;
    }

    /// <summary>
    /// Reads the pointer without clearing it; the block keeps ownership.
    /// </summary>
    internal unsafe static sbyte* GetCharBuffer(msclr.interop.details.bu* self)
    {
        return (sbyte*)(*(long*)self);
    }

    /// <summary>
    /// The slot keeps the old pointer after DeleteArray, so GetCharBuffer on this block afterwards
    /// returns a released buffer.
    /// </summary>
    internal unsafe static void FreeCharBuffer(msclr.interop.details.bu* self)
    {
        DeleteArray((void*)(*(long*)self));
    }

    /// <summary>
    /// Allocates _size bytes, one per sbyte, and stores the pointer in the block's only slot; pair
    /// with FreeCharBuffer or TakeCharBuffer.
    /// </summary>
    internal unsafe static msclr.interop.details.bu* InitCharBuffer(msclr.interop.details.bu* self, ulong _size)
    {
        *(long*)self = (long)AllocateArray(_size);
        return self;
    }

    /// <summary>
    /// Placement form: no memory is allocated, _Where is returned as is, and _Size is ignored; the
    /// tag type only picks this overload. The other tagged overloads below behave the same.
    /// </summary>
    internal unsafe static void* @new(ulong _Size, void* _Where, w.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, i.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, o.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Upper bound for signed sizes: 9223372036854775807.
    /// </summary>
    internal static long GetMaxSignedSize()
    {
        return long.MaxValue;
    }

    internal unsafe static void* AllocateBytes(ulong _Bytes)
    {
        return @new(_Bytes);
    }

    internal static ulong ConvertLength(ulong _Len)
    {
        return _Len;
    }

    internal unsafe static void OrphanAll(std._Container_base0* self)
    {
    }

    internal unsafe static void AllocateProxy(std._Container_base0* self, std._Fake_allocator* allocator)
    {
    }

    /// <summary>
    /// Returns self unchanged; neither allocator nor container is read.
    /// </summary>
    internal unsafe static std._Fake_proxy_ptr_impl* ConstructFakeProxy(std._Fake_proxy_ptr_impl* self, std._Fake_allocator* allocator, std._Container_base0* container)
    {
        return self;
    }

    internal unsafe static void ReleaseFakeProxy(std._Fake_proxy_ptr_impl* self)
    {
    }

    /// <summary>
    /// Treats the manager's memory as a _sCUModuleContext and forwards the kernel name; the
    /// function handle is written through fpCudaKernel.
    /// </summary>
    internal unsafe static void GetCudaFunction(CUmoduleManager* self, sbyte* func_name, CUfunc_st** fpCudaKernel)
    {
        modGetCudaFunction((_sCUModuleContext*)self, func_name, fpCudaKernel);
    }

    /// <summary>
    /// Same reinterpretation as GetCudaFunction, forwarding a global's name; its device address is
    /// written through pGlobalMem.
    /// </summary>
    internal unsafe static void GetCudaDevicePtr(CUmoduleManager* self, sbyte* address_name, ulong* pGlobalMem)
    {
        modGetCudaDevicePtr((_sCUModuleContext*)self, address_name, pGlobalMem);
    }

    internal unsafe static void GetTexRef(CUmoduleManager* self, sbyte* texref_name, CUtexref_st** pTexRef)
    {
        modGetTexRef((_sCUModuleContext*)self, texref_name, pTexRef);
    }

    /// <summary>
    /// The index comes straight from modFindIndex_CudaKernels; the two methods below do the same
    /// for globals and texture references.
    /// </summary>
    internal unsafe static int FindCudaKernelIndex(CUmoduleManager* self, sbyte* func_name)
    {
        return modFindIndex_CudaKernels((_sCUModuleContext*)self, func_name);
    }

    internal unsafe static int FindGlobalMemIndex(CUmoduleManager* self, sbyte* address_name)
    {
        return modFindIndex_GlobalMem((_sCUModuleContext*)self, address_name);
    }

    internal unsafe static int FindTexRefIndex(CUmoduleManager* self, sbyte* texref_name)
    {
        return modFindIndex_TexRef((_sCUModuleContext*)self, texref_name);
    }

    internal unsafe static void DestroyStringValue(std.fp* self)
    {
    }

    internal unsafe static void DestroyStringStorage(std.ft* self)
    {
    }

    /// <summary>
    /// Returns the same address typed as an allocator, so the allocator occupies the start of the
    /// block.
    /// </summary>
    internal unsafe static std.fw* GetAllocator(NativeValueBlock* self)
    {
        return (std.fw*)self;
    }

    internal unsafe static std.fw* GetAllocatorRef(NativeValueBlock* self)
    {
        return (std.fw*)self;
    }

    internal unsafe static void DestroyBuffer(std.ft._Bxty* self)
    {
    }

    internal unsafe static std.fw* CopyAllocator(std.fw* self, std.fw* _Al)
    {
        return self;
    }

    /// <summary>
    /// Compares the two values as unsigned 64-bit numbers and returns a pointer to the larger, not
    /// a copy of it. With 3 and 7 it returns _Right; with 5 and 5 the tie goes to _Left.
    /// </summary>
    internal unsafe static ulong* MaxOf(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if ((ulong)(*(long*)_Left) >= (ulong)(*(long*)_Right))
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    internal unsafe static std.fw* GetStringAllocator(std.fp* self)
    {
        return (std.fw*)self;
    }

    internal unsafe static std.fw* GetStringAllocatorRef(std.fp* self)
    {
        return (std.fw*)self;
    }

    /// <summary>
    /// 9223372036854775807, the largest signed 64-bit value, whatever the block holds.
    /// </summary>
    internal unsafe static ulong GetMaxSize(NativeValueBlock* self)
    {
        return 9223372036854775807ul;
    }

    internal unsafe static sbyte* AllocateChars(std.fw* self, ulong _Count)
    {
        void* result;
        if (_Count >= 4096ul)
        {
            result = ake(_Count);
        }
        else if (_Count != 0ul)
        {
            result = @new(_Count);
        }
        else
        {
            result = null;
        }
        return (sbyte*)result;
    }

    internal unsafe static void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// Copies _Count bytes from _First2 to _First1 and returns _First1 as memmove reports it;
    /// overlapping ranges are allowed.
    /// </summary>
    internal unsafe static sbyte* MoveChars(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        return (sbyte*)memmove((void*)_First1, (void*)_First2, _Count);
    }

    internal unsafe static ulong GetMaxCharCount(std.fw* allocator)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// Returns a pointer to the smaller value under unsigned comparison; the tie again goes to
    /// _Left, so MinOf and MaxOf on equal values both return _Left.
    /// </summary>
    internal unsafe static ulong* MinOf(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if ((ulong)(*(long*)_Right) >= (ulong)(*(long*)_Left))
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    internal unsafe static std.fw* ForwardAllocator(std.fw* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void DestroyPointer(sbyte** _Obj)
    {
    }

    /// <summary>
    /// Copies the eight-byte pointer value from source into _Obj without touching what it points
    /// to.
    /// </summary>
    internal unsafe static void ConstructPointer(sbyte** _Obj, sbyte** source)
    {
        *(long*)_Obj = *(long*)source;
    }

    internal unsafe static sbyte* UnfancyPointer(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static std.ft* ForwardStorage(std.ft* _Val)
    {
        return _Val;
    }

    internal unsafe static std.ft* MoveStorage(std.ft* _Val)
    {
        return _Val;
    }

    internal static ulong GetAllocationSize(ulong _Count)
    {
        return _Count;
    }

    internal unsafe static void* AllocateRaw(ulong _Bytes)
    {
        if (_Bytes >= 4096ul)
        {
            return ake(_Bytes);
        }
        if (_Bytes != 0ul)
        {
            return @new(_Bytes);
        }
        return null;
    }

    internal unsafe static std.fw* SelectAllocator(std.fw* self)
    {
        return self;
    }

    /// <summary>
    /// Compares exactly one element at each address, not whole strings.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool CharsEqual(sbyte* _Left, sbyte* _Right)
    {
        return *_Left == *_Right;
    }

    internal unsafe static std.ft._Bxty* AddressOfBuffer(std.ft._Bxty* self)
    {
        return self;
    }

    internal unsafe static std.fw* MoveAllocator(std.fw* _Arg)
    {
        return _Arg;
    }

    internal unsafe static sbyte** ForwardPointer(sbyte** _Val)
    {
        return _Val;
    }

    internal unsafe static sbyte** MovePointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, p.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, l.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, y.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, g.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, x.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    /// <summary>
    /// The first eight bytes of the session object receive the DRS handle; the returned status is
    /// not examined, so self comes back either way.
    /// </summary>
    internal unsafe static Lantedor.Nvidia.NvAPISession* CreateDrsSession(Lantedor.Nvidia.NvAPISession* self)
    {
        NvAPI_DRS_CreateSession((NvDRSSessionHandle__**)self);
        return self;
    }

    /// <summary>
    /// Reads back the handle that CreateDrsSession stored in the first slot and passes it to the
    /// native destroy call.
    /// </summary>
    internal unsafe static void DestroyDrsSession(Lantedor.Nvidia.NvAPISession* self)
    {
        NvAPI_DRS_DestroySession((NvDRSSessionHandle__*)(*(long*)self));
    }

    /// <summary>
    /// Each application entry is taken to be 20492 bytes, starting at the base address in the first
    /// slot: position 2 resolves to base + 40984.
    /// </summary>
    internal unsafe static _NVDRS_APPLICATION_V4* GetApplication(std.ix* self, ulong _Pos)
    {
        return (_NVDRS_APPLICATION_V4*)((long)(_Pos * 20492ul) + *(long*)self);
    }

    /// <summary>
    /// Passes the whole container to akm.
    /// </summary>
    internal unsafe static void DestroyApplications(std.ix* self)
    {
        akm(self);
    }

    internal unsafe static std.iy* SelectApplicationAllocator(std.iy* self)
    {
        return self;
    }

    internal unsafe static std.iy* GetApplicationAllocator(std.ix* self)
    {
        return (std.iy*)self;
    }

    internal unsafe static void DestroyApplicationRange(std.ix* self, _NVDRS_APPLICATION_V4* _First, _NVDRS_APPLICATION_V4* _Last)
    {
    }

    internal unsafe static std.iy* GetApplicationProxyAllocator(std.iz* self)
    {
        return (std.iy*)self;
    }

    internal unsafe static void DestroyApplicationElements(_NVDRS_APPLICATION_V4* _First, _NVDRS_APPLICATION_V4* _Last, std.iy* _Al)
    {
    }

    /// <summary>
    /// The first slot holds the storage address; akm is only called when it is nonzero, so an empty
    /// holder skips the call.
    /// </summary>
    internal unsafe static void FreeApplicationStorage(std.ja* self)
    {
        ulong storage = (ulong)(*(long*)self);
        if (storage != 0ul)
        {
            akm(storage);
        }
    }

    internal unsafe static void ReserveApplications(std.ix* self, ulong _Newcapacity)
    {
        // Capacities above the count limit go to aky before akz is asked to reserve.
        if (_Newcapacity > 900192468949324ul)
        {
            aky();
        }
        akz(self, _Newcapacity);
    }

    /// <summary>
    /// Forwards to ale with the container address reinterpreted as its allocator.
    /// </summary>
    internal unsafe static _NVDRS_APPLICATION_V4* ValueInitApplications(std.ix* self, _NVDRS_APPLICATION_V4* _Dest, ulong _Count, std._Value_init_tag _Tag)
    {
        return ale(_Dest, _Count, (std.iy*)self);
    }

    /// <summary>
    /// 900192468949324 times 20492 is 18446744073709547408, which still fits in a ulong, so byte
    /// sizes computed from counts within this limit do not wrap.
    /// </summary>
    internal unsafe static ulong GetMaxApplicationCount(std.ix* self)
    {
        return 900192468949324ul;
    }

    internal unsafe static std.iy* GetApplicationAllocatorRef(std.ix* self)
    {
        return (std.iy*)self;
    }

    internal unsafe static ulong GetAllocatorMaxCount(std.iy* allocator)
    {
        return 900192468949324ul;
    }

    /// <summary>
    /// With counts within the limit, a count of 0 gives 0 bytes and null; any count of 1 or more
    /// gives at least 20492 bytes, which is always 4096 or more, so such counts go to ake.
    /// </summary>
    internal unsafe static _NVDRS_APPLICATION_V4* AllocateApplications(std.iy* self, ulong _Count)
    {
        if (_Count > 900192468949324ul)
        {
            agj();
        }
        // Byte size of the request: for example 3 entries give 61476 bytes.
        ulong bytes = _Count * 20492ul;
        void* result;
        if (bytes >= 4096ul)
        {
            result = ake(bytes);
        }
        else if (bytes != 0ul)
        {
            result = @new(bytes);
        }
        else
        {
            result = null;
        }
        return (_NVDRS_APPLICATION_V4*)result;
    }

    internal unsafe static std.iy* GetProxyAllocator(std.iz* self)
    {
        return (std.iy*)self;
    }

    internal unsafe static std.iy* ForwardApplicationAllocator(std.iy* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same limit check as AllocateApplications, then the byte size for _Count entries of 20492
    /// bytes each.
    /// </summary>
    internal static ulong GetApplicationBytes(ulong _Count)
    {
        if (_Count > 900192468949324ul)
        {
            agj();
        }
        return _Count * 20492ul;
    }

    internal unsafe static void ReleaseApplicationValue(std.jd* self)
    {
    }

    internal unsafe static _NVDRS_APPLICATION_V4* UnfancyApplication(_NVDRS_APPLICATION_V4* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, r.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, n.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, m.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    /// <summary>
    /// Maps the five supported encoding types to their CUVID codec values; any other value throws
    /// NotSupportedException carrying the value's name.
    /// </summary>
    internal static cudaVideoCodec_enum ToCudaCodec(Lantedor.Media.Common.EncodingType codec)
    {
        switch (codec)
        {
            case Lantedor.Media.Common.EncodingType.Jpeg:
                return cudaVideoCodec_enum.cudaVideoCodec_JPEG;
            case Lantedor.Media.Common.EncodingType.Mpeg4:
                return cudaVideoCodec_enum.cudaVideoCodec_MPEG4;
            case Lantedor.Media.Common.EncodingType.H264:
                return cudaVideoCodec_enum.cudaVideoCodec_H264;
            case Lantedor.Media.Common.EncodingType.H265:
                return cudaVideoCodec_enum.cudaVideoCodec_HEVC;
            case Lantedor.Media.Common.EncodingType.Mpeg2:
                return cudaVideoCodec_enum.cudaVideoCodec_MPEG2;
        }
        throw new NotSupportedException(codec.ToString());
    }

    /// <summary>
    /// Always releases the GCHandle; the eight-byte handle block itself is deleted only when bit 0
    /// of flags is set, so flags 1 frees both and flags 0 only the GCHandle. self is returned in
    /// both cases.
    /// </summary>
    internal unsafe static void* DeleteParserHandle(ParserHandle* self, uint flags)
    {
        FreeParserHandle(self);
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 8ul);
        }
        return (void*)self;
    }

    /// <summary>
    /// The slot holds a GCHandle value written by InitParserHandle; it is freed, then the slot is
    /// zeroed so the stale value is not kept. Pair each InitParserHandle with one free.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeParserHandle(ParserHandle* self)
    {
        IntPtr value = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)value;
        handle.Free();
        *(long*)self = 0L;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, d.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    /// <summary>
    /// Inputs over int.MaxValue are rejected first because the count is passed as int. A nonzero
    /// input for which the conversion reports 0 throws ArgumentException; an input of 0 is allowed
    /// and returns 1.
    /// </summary>
    internal unsafe static ulong GetWideCharCount(sbyte* _str, ulong _count)
    {
        if (_count > 2147483647uL)
        {
            throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
        }
        // checked casts turn any overflow into an exception instead of a wrapped count.
        ulong num = checked((ulong)MultiByteToWideChar(3u, 0u, _str, checked((int)_count), null, 0));
        if (num == 0 && _count != 0)
        {
            throw new ArgumentException("Conversion from MultiByte to WideChar failed.  Please check the content of the string and/or locale settings.");
        }
        checked
        {
            // One extra unit on top of the converted count: if the conversion reports 5, this
            // returns 6.
            return num + 1;
        }
    }

    /// <summary>
    /// Converts the runtime's static message for errorId with CToDotNetString.
    /// </summary>
    internal unsafe static string GetCudaErrorString(cudaError errorId)
    {
        return CToDotNetString(cudaGetErrorString(errorId));
    }

    /// <summary>
    /// Maps each known NVENC status to a fixed message; any other value falls to the last arm, so a
    /// status of 99 gives "Unknown error: 99".
    /// </summary>
    internal static string GetCudaErrorString(_NVENCSTATUS nvEncStatus)
    {
        return nvEncStatus switch
        {
            _NVENCSTATUS.NV_ENC_SUCCESS => "This indicates that API call returned with no errors.",
            _NVENCSTATUS.NV_ENC_ERR_NO_ENCODE_DEVICE => "This indicates that no encode capable devices were detected.",
            _NVENCSTATUS.NV_ENC_ERR_UNSUPPORTED_DEVICE => "This indicates that devices pass by the client is not supported.",
            _NVENCSTATUS.NV_ENC_ERR_INVALID_ENCODERDEVICE => "This indicates that the encoder device supplied by the client is not valid.",
            _NVENCSTATUS.NV_ENC_ERR_INVALID_DEVICE => "This indicates that device passed to the API call is invalid.",
            _NVENCSTATUS.NV_ENC_ERR_DEVICE_NOT_EXIST => "This indicates that device passed to the API call is no longer available and needs to be reinitialized. The clients need to destroy the current encoder session by freeing the allocated input output buffers and destroying the device and create a new encoding session.",
            _NVENCSTATUS.NV_ENC_ERR_INVALID_PTR => "This indicates that one or more of the pointers passed to the API call is invalid.",
            _NVENCSTATUS.NV_ENC_ERR_INVALID_EVENT => "This indicates that completion event passed in ::NvEncEncodePicture() call is invalid.",
            _NVENCSTATUS.NV_ENC_ERR_INVALID_PARAM => "This indicates that one or more of the parameter passed to the API call is invalid.",
            _NVENCSTATUS.NV_ENC_ERR_INVALID_CALL => "This indicates that an API call was made in wrong sequence/order.",
            _NVENCSTATUS.NV_ENC_ERR_OUT_OF_MEMORY => "This indicates that the API call failed because it was unable to allocate enough memory to perform the requested operation.",
            _NVENCSTATUS.NV_ENC_ERR_ENCODER_NOT_INITIALIZED => "This indicates that the encoder has not been initialized with ::NvEncInitializeEncoder() or that initialization has failed. The client cannot allocate input or output buffers or do any encoding related operation before successfully initializing the encoder.",
            _NVENCSTATUS.NV_ENC_ERR_UNSUPPORTED_PARAM => "This indicates that an unsupported parameter was passed by the client.",
            _NVENCSTATUS.NV_ENC_ERR_LOCK_BUSY => "This indicates that the ::NvEncLockBitstream() failed to lock the output buffer. This happens when the client makes a non blocking lock call to access the output bitstream by passing NV_ENC_LOCK_BITSTREAM::doNotWait flag. This is not a fatal error and client should retry the same operation after few milliseconds.",
            _NVENCSTATUS.NV_ENC_ERR_NOT_ENOUGH_BUFFER => "This indicates that the size of the user buffer passed by the client is insufficient for the requested operation.",
            _NVENCSTATUS.NV_ENC_ERR_INVALID_VERSION => "This indicates that an invalid struct version was used by the client.",
            _NVENCSTATUS.NV_ENC_ERR_MAP_FAILED => "This indicates that ::NvEncMapInputResource() API failed to map the client provided input resource.",
            _NVENCSTATUS.NV_ENC_ERR_NEED_MORE_INPUT => "This indicates encode driver requires more input buffers to produce an output bitstream. If this error is returned from ::NvEncEncodePicture() API, this is not a fatal error. If the client is encoding with B frames then, ::NvEncEncodePicture() API might be buffering the input frame for re-ordering.",
            _NVENCSTATUS.NV_ENC_ERR_ENCODER_BUSY => "This indicates that the HW encoder is busy encoding and is unable to encode the input. The client should call ::NvEncEncodePicture() again after few milliseconds.",
            _NVENCSTATUS.NV_ENC_ERR_EVENT_NOT_REGISTERD => "This indicates that the completion event passed in ::NvEncEncodePicture() API has not been registered with encoder driver using ::NvEncRegisterAsyncEvent().",
            _NVENCSTATUS.NV_ENC_ERR_GENERIC => "This indicates that an unknown internal error has occurred.",
            _NVENCSTATUS.NV_ENC_ERR_INCOMPATIBLE_CLIENT_KEY => "This indicates that the client is attempting to use a feature that is not available for the license type for the current system.",
            _NVENCSTATUS.NV_ENC_ERR_UNIMPLEMENTED => "This indicates that the client is attempting to use a feature that is not implemented for the current version.",
            _NVENCSTATUS.NV_ENC_ERR_RESOURCE_REGISTER_FAILED => "This indicates that the ::NvEncRegisterResource API failed to register the resource.",
            _NVENCSTATUS.NV_ENC_ERR_RESOURCE_NOT_REGISTERED => "This indicates that the client is attempting to unregister a resource that has not been successfully registered.",
            _NVENCSTATUS.NV_ENC_ERR_RESOURCE_NOT_MAPPED => "This indicates that the client is attempting to unmap a resource that has not been successfully mapped.",
            _ => $"Unknown error: {(int)nvEncStatus}",
        };
    }

    /// <summary>
    /// Zero means success and returns quietly. Out of memory gets its own OutOfGpuMemoryException
    /// so callers can catch it apart from the InvalidOperationException used for every other code.
    /// </summary>
    internal static void ThrowOnCudaError(cudaError_enum error)
    {
        if (error != 0)
        {
            if (error == cudaError_enum.CUDA_ERROR_OUT_OF_MEMORY)
            {
                throw new Lantedor.Nvidia.OutOfGpuMemoryException(GetCudaErrorString(cudaError_enum.CUDA_ERROR_OUT_OF_MEMORY));
            }
            throw new InvalidOperationException(GetCudaErrorString(error));
        }
    }

    /// <summary>
    /// Any nonzero value throws, with the number in decimal in the message: -1 gives "HRESULT was
    /// -1".
    /// </summary>
    internal static void ThrowOnHResult(int err)
    {
        if (err != 0)
        {
            throw new InvalidOperationException("HRESULT was " + err);
        }
    }

    /// <summary>
    /// Same rule as ThrowOnHResult with a different message text: 5 gives "Got non-zero return
    /// code: 5".
    /// </summary>
    internal static void ThrowOnNonZero(int err)
    {
        if (err != 0)
        {
            throw new InvalidOperationException("Got non-zero return code: " + err);
        }
    }

    /// <summary>
    /// Runtime-API twin of the overload above; cudaErrorMemoryAllocation is the code that becomes
    /// OutOfGpuMemoryException.
    /// </summary>
    internal static void ThrowOnCudaError(cudaError error)
    {
        if (error != 0)
        {
            if (error == cudaError.cudaErrorMemoryAllocation)
            {
                throw new Lantedor.Nvidia.OutOfGpuMemoryException(GetCudaErrorString(cudaError.cudaErrorMemoryAllocation));
            }
            throw new InvalidOperationException(GetCudaErrorString(error));
        }
    }

    /// <summary>
    /// Unlike ThrowOnCudaError, the caller's message becomes the outer exception text and the CUDA
    /// error text is kept as the inner exception; out of memory carries only the caller's message.
    /// </summary>
    internal static void ThrowOnFailure(cudaError_enum errorId, string errorMessage)
    {
        if (errorId != 0)
        {
            if (errorId == cudaError_enum.CUDA_ERROR_OUT_OF_MEMORY)
            {
                throw new Lantedor.Nvidia.OutOfGpuMemoryException(errorMessage);
            }
            throw new InvalidOperationException(errorMessage, new InvalidOperationException(GetCudaErrorString(errorId)));
        }
    }

    internal static void ThrowOnFailure(cudaError error, string errorMessage)
    {
        if (error != 0)
        {
            if (error == cudaError.cudaErrorMemoryAllocation)
            {
                throw new Lantedor.Nvidia.OutOfGpuMemoryException(errorMessage);
            }
            throw new InvalidOperationException(errorMessage, new InvalidOperationException(GetCudaErrorString(error)));
        }
    }

    internal static void DebugOut(string message, params object[] args)
    {
    }

    internal static void Assert([MarshalAs(UnmanagedType.U1)] bool condition, string message)
    {
    }

    /// <summary>
    /// Only nonzero statuses are logged; success writes nothing. The entry carries the caller's
    /// message, the fixed Id "0x003", Error severity, the current managed thread id, and the NVENC
    /// status text as its detailed message.
    /// </summary>
    internal static void LogOnFailure(Lantedor.Diagnostics.Logging.ILogger logger, _NVENCSTATUS nvEncStatus, string message)
    {
        if (nvEncStatus != 0)
        {
            TraceEntry traceEntry2 = new TraceEntry(message);
            ((LogEntry)traceEntry2).CustomData.Add("Id", (object)"0x003");
            ((LogEntry)traceEntry2).Level = Lantedor.Diagnostics.Logging.Core.LogSeverity.Error;
            ((LogEntry)traceEntry2).Type = StreamingLogEvents.StreamingUnmanaged;
            ((LogEntry)traceEntry2).Exception = null;
            ((LogEntry)traceEntry2).ExceptionText = null;
            ((LogEntry)traceEntry2).ThreadId = (int)Environment.CurrentManagedThreadId;
            ((LogEntry)traceEntry2).DetailedMessage = GetCudaErrorString(nvEncStatus);
            logger.Trace(Lantedor.Diagnostics.Logging.Core.LogSeverity.Error, (Lantedor.Diagnostics.Logging.LogEntry)traceEntry2);
        }
    }

    /// <summary>
    /// Reads the wide-character pointer from the block's only slot without clearing it.
    /// </summary>
    internal unsafe static char* GetWideCharBuffer(msclr.interop.details.bv* self)
    {
        return (char*)(*(long*)self);
    }

    /// <summary>
    /// Releases the buffer through DeleteArray but leaves the old pointer in the slot.
    /// </summary>
    internal unsafe static void FreeWideCharBuffer(msclr.interop.details.bv* self)
    {
        DeleteArray((void*)(*(long*)self));
    }

    /// <summary>
    /// Converts a character count into bytes at two bytes per char.
    /// </summary>
    internal unsafe static msclr.interop.details.bv* InitWideCharBuffer(msclr.interop.details.bv* self, ulong _size)
    {
        ulong size;
        // Any value up to long.MaxValue can be doubled without wrapping, since 2 ×
        // 9223372036854775807 = 18446744073709551614, which fits in a ulong; 10 chars become 20
        // bytes.
        if (_size <= 9223372036854775807uL)
        {
            size = _size * 2UL;
        }
        else
        {
            // Larger counts are clamped to ulong.MaxValue bytes instead of being doubled.
            size = ulong.MaxValue;
        }
        *(long*)self = (long)AllocateArray(size);
        return self;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, u.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, h.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, v.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, j.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    /// <summary>
    /// userData is the ParserHandle registered with the parser; the CuvidParser is recovered from
    /// its GCHandle and the handler's int result is returned to the native caller. The handle must
    /// still be live whenever the parser can call back.
    /// </summary>
    internal unsafe static int OnSequenceCallback(void* userData, CUVIDEOFORMAT* videoFormat)
    {
        return GetParser((ParserHandle*)userData).__sequenceCallbackHandler.Invoke(videoFormat);
    }

    /// <summary>
    /// Same dispatch as OnSequenceCallback, routed to the decode-picture handler.
    /// </summary>
    internal unsafe static int OnDecodePictureCallback(void* userData, _CUVIDPICPARAMS* picParams)
    {
        return GetParser((ParserHandle*)userData).__decodePictureCallbackHandler.Invoke(picParams);
    }

    /// <summary>
    /// Same dispatch, routed to the display-picture handler.
    /// </summary>
    internal unsafe static int OnDisplayPictureCallback(void* userData, _CUVIDPARSERDISPINFO* parserDispInfo)
    {
        return GetParser((ParserHandle*)userData).__displayPictureCallbackHandler.Invoke(parserDispInfo);
    }

    /// <summary>
    /// Turns the slot's value back into the GCHandle made by InitParserHandle and casts its target;
    /// a freed or zeroed slot cannot be used here.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static Lantedor.Nvidia.CuvidParser GetParser(ParserHandle* self)
    {
        IntPtr value = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)value;
        return (Lantedor.Nvidia.CuvidParser)handle.Target;
    }

    /// <summary>
    /// Allocates a normal GCHandle for the parser, which keeps the parser reachable by the garbage
    /// collector until FreeParserHandle, and stores the handle value in the slot.
    /// </summary>
    internal unsafe static ParserHandle* InitParserHandle(ParserHandle* self, Lantedor.Nvidia.CuvidParser parser)
    {
        IntPtr value = (IntPtr)GCHandle.Alloc(parser);
        *(long*)self = (long)value.ToPointer();
        return self;
    }

    internal unsafe static void* @new(ulong _Size, void* _Where, z.__clr_placement_new_t _Tag)
    {
        return _Where;
    }

    /// <summary>
    /// Raised when unwinding after a failed load throws again, keeping both the first exception and
    /// the later one.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new b.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new b.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the module uninitializer list; InitializeUninitializer passes
    /// DomainUnload here.
    /// </summary>
    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Returns true only when __scrt_native_dllmain_reason is above 1: a reason of 0 or 1 gives
    /// false, and 2 or more gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        bool result;
        if (__scrt_native_dllmain_reason > 1u)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Ignores cookie, calls GC.KeepAlive on a boxed int and always returns 0.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static int KeepAliveCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when amx() holds and abp is false, or when amy() holds, abv is false and native startup
    /// is still uninitialized; any other combination gives false.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        int result;
        if ((amx() && !abp) || (amy() && !abv && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return (byte)result != 0;
    }

    /// <summary>
    /// Reports the abn flag as is.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialized()
    {
        return abn;
    }

    /// <summary>
    /// The Reset methods each return one field to its default: 0 for the counters, false for the
    /// flag, and progress value 0 for the progress markers.
    /// </summary>
    internal static void ResetUnloadRegistrations()
    {
        unloadRegistrations = 0;
    }

    internal static void ResetUnloadHandled()
    {
        unloadHandled = 0;
    }

    internal static void ResetManagedStartup()
    {
        isManagedStartup = false;
    }

    internal static void ResetThreadDetachProgress()
    {
        threadDetachProgress = (b.Progress)0;
    }

    internal static void ResetDllMainProgress()
    {
        dllMainProgress = (b.Progress)0;
    }

    internal static void ResetProcessDetachProgress()
    {
        processDetachProgress = (b.Progress)0;
    }

    internal static void ResetThreadAttachProgress()
    {
        threadAttachProgress = (b.Progress)0;
    }

    /// <summary>
    /// The message is stored before anb runs, so if anb throws, the text later read back through
    /// GetHandleString names this phase.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static void InitializeDefaultAppDomain(b.LanguageSupport* self)
    {
        SetHandleString((ManagedHandleBlock*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        anb();
    }

    /// <summary>
    /// The phase message is set first, then DomainUnload is registered as the module uninitializer
    /// handler.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void InitializeUninitializer(b.LanguageSupport* self)
    {
        SetHandleString((ManagedHandleBlock*)self, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(DomainUnload));
    }

    [SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callback first and clears abp. The C runtime is only shut down when abs is
    /// set, and startup state then returns to uninitialized; with abv also cleared, the second
    /// clause of NeedsInitialization can be true again. Always returns 0.
    /// </summary>
    [SecurityCritical]
    internal unsafe static int ExitCallback(void* cookie)
    {
        _exit_callback();
        abp = false;
        if (abs)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            abs = false;
        }
        abv = false;
        return 0;
    }

    /// <summary>
    /// Acts at most once per unloadHandled cycle, and only when unloadRegistrations is nonzero.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [PrePrepareMethod]
    internal static void DomainUnload(object sender, EventArgs e)
    {
        if (unloadRegistrations != 0 && Interlocked.Exchange(ref unloadHandled, 1) == 0)
        {
            // The decrement happens before the exit callbacks so that exactly one caller sees
            // zero: with abq at 2, the first call leaves 1 and skips ant, and a later call reaches
            // 0 and calls ant.
            bool lastUnload = Interlocked.Decrement(ref abq) == 0;
            RunAppExitCallback();
            if (lastUnload)
            {
                ant();
            }
        }
    }

    /// <summary>
    /// Undoes the abq increment made by InitializeLanguageSupport after its load step failed, with
    /// the same last-unload rule as DomainUnload.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void Cleanup(b.LanguageSupport* self, Exception innerException)
    {
        try
        {
            bool lastUnload = Interlocked.Decrement(ref abq) == 0;
            RunAppExitCallback();
            if (lastUnload)
            {
                ant();
            }
        }
        catch (Exception ex)
        {
            // A second failure while unwinding is reported together with the original exception; a
            // thrown object that is not an Exception is passed on as null.
            ThrowNestedModuleLoadException(innerException, ex);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Gives the LanguageSupport block a fresh GCHandle with no target; DestroyLanguageSupport
    /// frees it, and it must run after every other handle call on the block.
    /// </summary>
    [SecurityCritical]
    internal unsafe static b.LanguageSupport* ConstructLanguageSupport(b.LanguageSupport* self)
    {
        AllocHandle((ManagedHandleBlock*)self);
        return self;
    }

    [SecurityCritical]
    internal unsafe static void DestroyLanguageSupport(b.LanguageSupport* self)
    {
        FreeHandle((ManagedHandleBlock*)self);
    }

    /// <summary>
    /// Stores the phase message, counts this load in abq, then runs anq. On failure it undoes the
    /// count only if it was taken, and throws ModuleLoadException with whatever phase message was
    /// stored last.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void InitializeLanguageSupport(b.LanguageSupport* self)
    {
        bool flag = false;
        // The empty try with work in its finally makes the abq increment and the flag update run
        // as one uninterrupted unit inside a constrained region, so flag never disagrees with the
        // counter.
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetHandleString((ManagedHandleBlock*)self, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try { }
            finally
            {
                Interlocked.Increment(ref abq);
                flag = true;
            }

            anq(self);
        }
        catch (Exception ex)
        {
            // flag is still false if SetHandleString itself threw, and then abq was never raised
            // and is left alone.
            if (flag)
            {
                Cleanup(self, ex);
            }
            // The message is the last text stored with SetHandleString, so a phase such as
            // InitializeDefaultAppDomain that replaced it is named in the exception.
            ThrowModuleLoadException(GetHandleString((ManagedHandleBlock*)self), ex);
        }
        catch
        {
            if (flag)
            {
                Cleanup(self, null);
            }

            // The untyped catch handles thrown objects that are not Exception instances; they get
            // no inner exception.
            ThrowModuleLoadException(GetHandleString((ManagedHandleBlock*)self), null);
        }
    }

    /// <summary>
    /// The slot holds a GCHandle made by AllocHandle; its current target is returned as a string.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static string GetHandleString(ManagedHandleBlock* self)
    {
        IntPtr value = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)value;
        return (string)handle.Target;
    }

    /// <summary>
    /// Replaces the handle's target in place; the slot value stays the same, so every reader sees
    /// the new text.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static ManagedHandleBlock* SetHandleString(ManagedHandleBlock* self, string text)
    {
        IntPtr value = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)value;
        handle.Target = text;
        return self;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot so the old handle value is not kept.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(ManagedHandleBlock* self)
    {
        IntPtr value = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)value;
        handle.Free();
        *(long*)self = 0L;
    }

    /// <summary>
    /// Allocates a handle with a null target; SetHandleString fills it in later.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static ManagedHandleBlock* AllocHandle(ManagedHandleBlock* self)
    {
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(long*)self = (long)value.ToPointer();
        return self;
    }

    /// <summary>
    /// Widens the int count to ulong and forwards to the ulong overload; the constructor variant
    /// below does the same.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (ulong)count, destructor);
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void __ehvec_ctor(void* ptr, ulong size, int count, delegate*<void*, void> constructor, delegate*<void*, void> destructor)
    {
        __ehvec_ctor(ptr, size, (ulong)count, constructor, destructor);
    }

    /// <summary>
    /// Returns the GCHandle itself boxed as a ValueType, not the object it refers to; null while
    /// valueHandle is null.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static ValueType GetValueHandle()
    {
        if (valueHandle != null)
        {
            IntPtr handle = new IntPtr(valueHandle);
            return (ValueType)GCHandle.FromIntPtr(handle);
        }
        return null;
    }

    /// <summary>
    /// valueHandle is cleared first, so GetValueHandle returns null from here until something
    /// stores a new value; aog then receives the object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void SetValueHandle(object value)
    {
        valueHandle = null;
        aog(value);
    }

    /// <summary>
    /// The lock counts as set up exactly when aoh() returns a non-null object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockInitialized()
    {
        int result;
        if (aoh() == null)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return (byte)result != 0;
    }

    /// <summary>
    /// The first reference creates the lock object and restarts the depth at 0; each call then adds
    /// one, so two calls leave lockDepth at 2.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AddLockReference()
    {
        if (!IsLockInitialized())
        {
            SetValueHandle(new object());
            lockDepth = 0;
        }
        lockDepth = lockDepth + 1;
    }

    /// <summary>
    /// Each call removes one reference; when the count reaches 0, aoi is called. From 2, the first
    /// call leaves 1 and the second calls aoi.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseLockReference()
    {
        lockDepth = lockDepth - 1;
        if (lockDepth == 0)
        {
            aoi();
        }
    }

    /// <summary>
    /// Monitor.Enter on the object from aoh(); it must be balanced by ExitLock on the same thread.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterLock()
    {
        Monitor.Enter(aoh());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock()
    {
        Monitor.Exit(aoh());
    }

    /// <summary>
    /// Enters only when the lock object exists and reports whether it did, so callers run before
    /// InitializeLock do not block or fail.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        bool result = false;
        if (IsLockInitialized())
        {
            EnterLock();
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Exits only when the lock object exists; the result tells whether Monitor.Exit was called.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool result = false;
        if (IsLockInitialized())
        {
            ExitLock();
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Adds a reference, then reports whether the lock object exists; each true result should be
    /// matched by ReleaseLock.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        AddLockReference();
        return IsLockInitialized();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLock()
    {
        ReleaseLockReference();
    }

    /// <summary>
    /// Returns 1 after setting up the exit list, or 0 when no lock object is available, leaving
    /// adz, aed and aea unchanged.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static int _initatexit_m()
    {
        bool flag = true;
        int result = 0;
        if (InitializeLock() == flag)
        {
            // 256 bytes hold 32 function pointers of eight bytes each, which is the capacity
            // stored in aea.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            // The block is stored encoded, and the end cursor aed starts equal to it, so the list
            // begins empty.
            adz = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            aed = adz;
            aea = 32uL;
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Same setup as _initatexit_m for the per-domain list, but it returns 1 even when no lock
    /// object is available.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static int _initatexit_app_domain()
    {
        bool flag = true;
        if (InitializeLock() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }

        return 1;
    }

    /// <summary>
    /// Module handle of the module that defines b.ThisModule; ResolveMethodPointer resolves tokens
    /// against it.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetModuleHandle()
    {
        return typeof(b.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer value as a method token, resolves it in this module and returns the
    /// method's native entry point.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        ModuleHandle moduleHandle = GetModuleHandle();
        // The cast to int keeps only the low 32 bits of the pointer value, so the token has to fit
        // in 32 bits.
        RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
        IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
