// Stand-in for the NVIDIA driver entry points that Module1 imports (CUDA driver and runtime, NVCUVID, NVAPI, the C++
// runtime's memory calls; no GPU or NVIDIA driver here): one GPU whose device memory is process memory, whose video
// decoder and parser come from the VideoDecodeDevice stand-in, and whose Direct3D interop reaches the in-memory
// SharpDX.Direct3D9 surfaces. It checks what the driver checks (initialization, handles, the current context,
// memory ranges and size) and answers with the driver's result codes; it runs no PTX module.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using VideoDecodeDevice;

internal partial class Module1
{
    /// <summary>The stand-in GPU.</summary>
    internal const string StandInGpuName = "Stand-in NVIDIA GPU";
    /// <summary>
    /// Device memory cap: 4 × 2^30 = 4294967296 bytes. Allocate refuses any request that would push
    /// s_allocated above it.
    /// </summary>
    internal const long StandInGpuMemory = 4L << 30;
    /// <summary>
    /// cuDeviceGetAttribute and cudaGetDeviceProperties report this and the minor value as the
    /// compute capability.
    /// </summary>
    internal const int StandInComputeMajor = 6;
    internal const int StandInComputeMinor = 1;
    /// <summary>
    /// Returned as the driver version by NvAPI_SYS_GetDriverAndBranchVersion.
    /// </summary>
    internal const uint StandInDriverVersion = 47212;

    /// <summary>
    /// Bit flags tested against packet-&gt;flags in cuvidParseVideoData. The end-of-stream bit
    /// flushes the pending display queue, and the timestamp bit decides whether
    /// packet-&gt;timestamp is passed on.
    /// </summary>
    private const uint CUVID_PKT_ENDOFSTREAM = 1;
    private const uint CUVID_PKT_TIMESTAMP = 2;

    /// <summary>
    /// Guards s_handles, s_allocations, s_allocated and s_errorStrings, which every thread shares.
    /// </summary>
    private static readonly object s_device = new object();
    /// <summary>
    /// Maps each handle given out to its state object. Contexts, streams, locks, parsers, decoders,
    /// resources, arrays and NVAPI handles all share this one table.
    /// </summary>
    private static readonly Dictionary<IntPtr, object> s_handles = new Dictionary<IntPtr, object>();
    /// <summary>
    /// Device pointer to byte count, for every live allocation. Free and IsDeviceRange use it to
    /// recognise device memory.
    /// </summary>
    private static readonly Dictionary<ulong, long> s_allocations = new Dictionary<ulong, long>();
    /// <summary>
    /// Keeps the unmanaged copy of each error text, so a pointer returned by cuGetErrorString or
    /// cudaGetErrorString stays valid after the call.
    /// </summary>
    private static readonly Dictionary<int, IntPtr> s_errorStrings = new Dictionary<int, IntPtr>();
    /// <summary>
    /// Running total of allocated bytes, compared with StandInGpuMemory on each allocation.
    /// </summary>
    private static long s_allocated;
    /// <summary>
    /// Set by cuInit. Device queries, allocation and module loading return
    /// CUDA_ERROR_NOT_INITIALIZED until then.
    /// </summary>
    private static bool s_cudaInitialized;
    private static bool s_nvApiInitialized;

    /// <summary>
    /// Each thread has its own context stack, so a context made current on one thread is not
    /// current on another. The stack is created on first use through Contexts, because a
    /// ThreadStatic field gets no initializer on other threads.
    /// </summary>
    [ThreadStatic]
    private static Stack<IntPtr> t_contexts;

    /// <summary>
    /// State behind a context handle; Device is the ordinal given to cuCtxCreate_v2, which can only
    /// be 0.
    /// </summary>
    private sealed class StandInContext
    {
        public int Device;
    }

    /// <summary>
    /// Has no members; its type alone lets GetHandle&lt;StandInStream&gt; tell a stream handle from
    /// the other handle kinds.
    /// </summary>
    private sealed class StandInStream
    {
    }

    /// <summary>
    /// Remembers the context the lock was made for. cuvidCreateDecoder pushes that context while it
    /// builds a decoder whose vidLock is set.
    /// </summary>
    private sealed class StandInContextLock
    {
        public IntPtr Context;
    }

    /// <summary>
    /// Marker type behind the three NVAPI handles. CheckNvApi compares the handle pointers and
    /// never reads the object.
    /// </summary>
    private sealed class StandInGpu
    {
    }

    /// <summary>
    /// A registered Direct3D surface. MappedArray is nonzero exactly while the resource is mapped,
    /// and holds the handle of the StandInArray that describes the locked memory.
    /// </summary>
    private sealed class StandInResource
    {
        public SharpDX.Direct3D9.Surface Surface;
        public IntPtr MappedArray;
    }

    /// <summary>
    /// The locked surface memory seen as a CUDA array. Data and Pitch come from LockRectangle, and
    /// CopyEnd and cudaMemcpy2DToArray check copies against WidthInBytes and Height.
    /// </summary>
    private sealed class StandInArray
    {
        public IntPtr Data;
        public int Pitch;
        public int WidthInBytes;
        public int Height;
    }

    /// <summary>
    /// Parser state kept between calls to cuvidParseVideoData: the creation parameters, the last
    /// sequence header, the surface ring (Surfaces, NextSurface), pictures waiting for display, and
    /// the three callbacks built from the native function pointers.
    /// </summary>
    private sealed class StandInParser
    {
        public _CUVIDPARSERPARAMS Parameters;
        public DeviceCodec Codec;
        public SequenceHeader Sequence;
        public int Surfaces;
        public int NextSurface;
        public readonly Queue<_CUVIDPARSERDISPINFO> Pending = new Queue<_CUVIDPARSERDISPINFO>();
        public PFNVIDSEQUENCECALLBACK SequenceCallback;
        public PFNVIDDECODECALLBACK DecodeCallback;
        public PFNVIDDISPLAYCALLBACK DisplayCallback;
    }

    /// <summary>
    /// Decoder state: one NV12 buffer per decode surface, all with the same Pitch, plus a Mapped
    /// flag per surface that cuvidMapVideoFrame64 limits to MaxMapped set at once.
    /// </summary>
    private sealed class StandInDecoder
    {
        public DeviceCodec Codec;
        public SequenceHeader Sequence;
        public ulong[] Surfaces;
        public int Pitch;
        public bool[] Mapped;
        public int MaxMapped;
    }

    #region Handles and memory

    /// <summary>
    /// The 8 unmanaged bytes are never read or written; the allocation only supplies an address
    /// that no other live handle has. After FreeHandle the address may be handed out again.
    /// </summary>
    private static unsafe IntPtr NewHandle(object value)
    {
        IntPtr handle = Marshal.AllocHGlobal(8);
        lock (s_device)
        {
            s_handles.Add(handle, value);
        }
        return handle;
    }

    /// <summary>
    /// Returns null for a null pointer, an unknown handle, or a handle whose object is of another
    /// type. Callers turn null into their own invalid-handle or invalid-context code.
    /// </summary>
    private static unsafe T GetHandle<T>(void* handle) where T : class
    {
        lock (s_device)
        {
            object value;
            return handle != null && s_handles.TryGetValue((IntPtr)handle, out value) ? value as T : null;
        }
    }

    /// <summary>
    /// Removes the table entry under the lock, then frees the address outside it. An unknown or
    /// already freed handle returns false without touching memory.
    /// </summary>
    private static unsafe bool FreeHandle(void* handle)
    {
        lock (s_device)
        {
            if (handle == null || !s_handles.Remove((IntPtr)handle))
            {
                return false;
            }
        }
        Marshal.FreeHGlobal((IntPtr)handle);
        return true;
    }

    /// <summary>
    /// Lazily creates this thread's stack on first access.
    /// </summary>
    private static Stack<IntPtr> Contexts => t_contexts ?? (t_contexts = new Stack<IntPtr>());

    /// <summary>
    /// A zero on top, as pushed by cuCtxSetCurrent(null), counts as no current context.
    /// </summary>
    private static bool HasCurrentContext()
    {
        return Contexts.Count > 0 && Contexts.Peek() != IntPtr.Zero;
    }

    /// <summary>
    /// Checks in this order: cuInit has run, a context is current on this thread, the size is
    /// nonzero, and the cap is not exceeded. The first check that fails decides the error code.
    /// </summary>
    private static cudaError_enum Allocate(ulong bytes, out ulong pointer)
    {
        pointer = 0;
        if (!s_cudaInitialized)
        {
            return cudaError_enum.CUDA_ERROR_NOT_INITIALIZED;
        }
        if (!HasCurrentContext())
        {
            return cudaError_enum.CUDA_ERROR_INVALID_CONTEXT;
        }
        if (bytes == 0)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        lock (s_device)
        {
            // Uses > rather than >=, so a request for exactly the remaining bytes still succeeds.
            // For example, with 4294967296 − 1024 bytes in use, 1024 succeeds and 1025 returns out
            // of memory.
            if (s_allocated + (long)bytes > StandInGpuMemory)
            {
                return cudaError_enum.CUDA_ERROR_OUT_OF_MEMORY;
            }
            // Device memory is ordinary process memory, so a device pointer is also a host
            // address; the copy functions rely on this.
            pointer = (ulong)Marshal.AllocHGlobal((IntPtr)(long)bytes).ToInt64();
            s_allocations.Add(pointer, (long)bytes);
            s_allocated += (long)bytes;
        }
        // Tells the garbage collector about unmanaged memory it cannot see; Free removes the same
        // amount.
        GC.AddMemoryPressure((long)bytes);
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>
    /// A zero pointer is a successful no-op. A pointer that is not the start of a live allocation,
    /// a second free included, returns CUDA_ERROR_INVALID_VALUE and frees nothing.
    /// </summary>
    private static cudaError_enum Free(ulong pointer)
    {
        if (pointer == 0)
        {
            return cudaError_enum.CUDA_SUCCESS;
        }
        long bytes;
        lock (s_device)
        {
            if (!s_allocations.TryGetValue(pointer, out bytes))
            {
                return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
            }
            s_allocations.Remove(pointer);
            s_allocated -= bytes;
        }
        Marshal.FreeHGlobal((IntPtr)(long)pointer);
        GC.RemoveMemoryPressure(bytes);
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>Whether [pointer, pointer + bytes) lies in one device allocation.</summary>
    private static bool IsDeviceRange(ulong pointer, ulong bytes)
    {
        // Scans every allocation under the lock. A range that runs from one allocation into the
        // next adjacent one is refused, because it must fit inside a single allocation.
        lock (s_device)
        {
            foreach (KeyValuePair<ulong, long> allocation in s_allocations)
            {
                // Example: for an allocation at A of 4096 bytes, A + 100 with 3996 bytes fits
                // exactly, and A + 100 with 3997 bytes does not.
                if (pointer >= allocation.Key && pointer + bytes <= allocation.Key + (ulong)allocation.Value)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The bytes allocated now. NvAPI_GPU_GetMemoryInfo uses it to work out free memory.
    /// </summary>
    internal static long StandInMemoryInUse
    {
        get
        {
            lock (s_device)
            {
                return s_allocated;
            }
        }
    }

    /// <summary>
    /// Copies widthInBytes of each row and steps each side by its own pitch, so the padding between
    /// width and pitch is left unchanged at the destination.
    /// </summary>
    private static unsafe void CopyRows(byte* source, ulong sourcePitch, byte* destination, ulong destinationPitch, ulong widthInBytes, ulong height)
    {
        for (ulong row = 0; row < height; row++)
        {
            Buffer.MemoryCopy(source + row * sourcePitch, destination + row * destinationPitch, (long)widthInBytes, (long)widthInBytes);
        }
    }

    /// <summary>
    /// Writes at most length − 1 ASCII bytes and then a terminating zero. With length 64 a longer
    /// text is cut to 63 characters. The length must be at least 1, or the terminator goes before
    /// the buffer.
    /// </summary>
    private static unsafe void WriteString(sbyte* destination, int length, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        int count = Math.Min(bytes.Length, length - 1);
        for (int i = 0; i < count; i++)
        {
            destination[i] = (sbyte)bytes[i];
        }
        destination[count] = 0;
    }

    /// <summary>
    /// Allocates each text once per key and keeps it for the life of the process, so returned
    /// pointers never dangle.
    /// </summary>
    private static unsafe sbyte* CachedString(int key, string text)
    {
        lock (s_device)
        {
            IntPtr value;
            if (!s_errorStrings.TryGetValue(key, out value))
            {
                value = Marshal.StringToHGlobalAnsi(text);
                s_errorStrings.Add(key, value);
            }
            return (sbyte*)value;
        }
    }

    #endregion

    #region C++ runtime

    /// <summary>
    /// Unmanaged allocation for the C++ runtime's operator new; the matching delete and DeleteArray
    /// free it with FreeHGlobal.
    /// </summary>
    internal static unsafe void* @new(ulong size)
    {
        return Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();
    }

    /// <summary>
    /// The size argument is ignored, because FreeHGlobal needs only the pointer. A null pointer is
    /// skipped.
    /// </summary>
    internal static unsafe void delete(void* pointer, ulong size)
    {
        if (pointer != null)
        {
            Marshal.FreeHGlobal((IntPtr)pointer);
        }
    }

    internal static unsafe void DeleteArray(void* pointer)
    {
        if (pointer != null)
        {
            Marshal.FreeHGlobal((IntPtr)pointer);
        }
    }

    /// <summary>An exception pointer is 16 bytes; the copy takes both words.</summary>
    internal static unsafe void __ExceptionPtrCopy(void* destination, void* source)
    {
        ((long*)destination)[0] = ((long*)source)[0];
        ((long*)destination)[1] = ((long*)source)[1];
    }

    /// <summary>
    /// Zeroes both words of the exception pointer and releases nothing.
    /// </summary>
    internal static unsafe void __ExceptionPtrDestroy(void* target)
    {
        ((long*)target)[0] = 0;
        ((long*)target)[1] = 0;
    }

    #endregion

    #region CUDA driver API: device and context

    /// <summary>
    /// Only flags 0 is accepted. Calling it again succeeds and changes nothing.
    /// </summary>
    internal static cudaError_enum cuInit(uint flags)
    {
        if (flags != 0)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        s_cudaInitialized = true;
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>
    /// Ordinal 0 is the only device. Every device query returns NOT_INITIALIZED before cuInit, then
    /// INVALID_DEVICE for any other ordinal.
    /// </summary>
    private static cudaError_enum CheckDevice(int device)
    {
        if (!s_cudaInitialized)
        {
            return cudaError_enum.CUDA_ERROR_NOT_INITIALIZED;
        }
        return device == 0 ? cudaError_enum.CUDA_SUCCESS : cudaError_enum.CUDA_ERROR_INVALID_DEVICE;
    }

    /// <summary>
    /// Reports one device once cuInit has run.
    /// </summary>
    internal static unsafe cudaError_enum cuDeviceGetCount(int* count)
    {
        if (!s_cudaInitialized)
        {
            return cudaError_enum.CUDA_ERROR_NOT_INITIALIZED;
        }
        *count = 1;
        return cudaError_enum.CUDA_SUCCESS;
    }

    internal static unsafe cudaError_enum cuDeviceGet(int* device, int ordinal)
    {
        cudaError_enum result = CheckDevice(ordinal);
        if (result == cudaError_enum.CUDA_SUCCESS)
        {
            *device = ordinal;
        }
        return result;
    }

    /// <summary>
    /// A zero or negative buffer length is refused before WriteString, which needs room for the
    /// terminator.
    /// </summary>
    internal static unsafe cudaError_enum cuDeviceGetName(sbyte* name, int length, int device)
    {
        cudaError_enum result = CheckDevice(device);
        if (result == cudaError_enum.CUDA_SUCCESS)
        {
            if (length <= 0)
            {
                return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
            }
            WriteString(name, length, StandInGpuName);
        }
        return result;
    }

    internal static unsafe cudaError_enum cuDeviceTotalMem_v2(ulong* bytes, int device)
    {
        cudaError_enum result = CheckDevice(device);
        if (result == cudaError_enum.CUDA_SUCCESS)
        {
            *bytes = (ulong)StandInGpuMemory;
        }
        return result;
    }

    /// <summary>
    /// Answers only the four attributes listed; any other attribute returns
    /// CUDA_ERROR_INVALID_VALUE and leaves *value untouched.
    /// </summary>
    internal static unsafe cudaError_enum cuDeviceGetAttribute(int* value, CUdevice_attribute_enum attribute, int device)
    {
        cudaError_enum result = CheckDevice(device);
        if (result != cudaError_enum.CUDA_SUCCESS)
        {
            return result;
        }
        switch (attribute)
        {
            case CUdevice_attribute_enum.CU_DEVICE_ATTRIBUTE_COMPUTE_CAPABILITY_MAJOR:
                *value = StandInComputeMajor;
                break;
            case CUdevice_attribute_enum.CU_DEVICE_ATTRIBUTE_COMPUTE_CAPABILITY_MINOR:
                *value = StandInComputeMinor;
                break;
            case CUdevice_attribute_enum.CU_DEVICE_ATTRIBUTE_MULTIPROCESSOR_COUNT:
                *value = 10;
                break;
            case CUdevice_attribute_enum.CU_DEVICE_ATTRIBUTE_PCI_BUS_ID:
                *value = 1;
                break;
            default:
                return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>
    /// The new context is pushed, so it becomes current on the calling thread. Flags are ignored.
    /// </summary>
    internal static unsafe cudaError_enum cuCtxCreate_v2(CUctx_st** context, uint flags, int device)
    {
        cudaError_enum result = CheckDevice(device);
        if (result == cudaError_enum.CUDA_SUCCESS)
        {
            IntPtr handle = NewHandle(new StandInContext { Device = device });
            Contexts.Push(handle);
            *context = (CUctx_st*)handle;
        }
        return result;
    }

    /// <summary>
    /// Frees the handle, then pops the stack only when the destroyed context is on top of this
    /// thread's stack.
    /// </summary>
    internal static unsafe cudaError_enum cuCtxDestroy_v2(CUctx_st* context)
    {
        if (context == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        if (!FreeHandle(context))
        {
            return cudaError_enum.CUDA_ERROR_INVALID_CONTEXT;
        }
        if (Contexts.Count > 0 && Contexts.Peek() == (IntPtr)context)
        {
            Contexts.Pop();
        }
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>
    /// Replaces the top of the stack instead of pushing, so the depth stays the same, or goes from
    /// 0 to 1 on an empty stack. A null context is allowed and leaves no context current.
    /// </summary>
    internal static unsafe cudaError_enum cuCtxSetCurrent(CUctx_st* context)
    {
        if (context != null && GetHandle<StandInContext>(context) == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_CONTEXT;
        }
        if (Contexts.Count > 0)
        {
            Contexts.Pop();
        }
        Contexts.Push((IntPtr)context);
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>
    /// Unlike cuCtxSetCurrent, a null or unknown context is refused here.
    /// </summary>
    internal static unsafe cudaError_enum cuCtxPushCurrent_v2(CUctx_st* context)
    {
        if (GetHandle<StandInContext>(context) == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_CONTEXT;
        }
        Contexts.Push((IntPtr)context);
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>
    /// Fails on an empty stack. The out pointer is optional, and the popped entry may be zero if it
    /// was set by cuCtxSetCurrent(null).
    /// </summary>
    internal static unsafe cudaError_enum cuCtxPopCurrent_v2(CUctx_st** context)
    {
        if (Contexts.Count == 0)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_CONTEXT;
        }
        IntPtr popped = Contexts.Pop();
        if (context != null)
        {
            *context = (CUctx_st*)popped;
        }
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>The stand-in device finishes each call before it returns, so there is nothing to wait for.</summary>
    internal static cudaError_enum cuCtxSynchronize()
    {
        return HasCurrentContext() ? cudaError_enum.CUDA_SUCCESS : cudaError_enum.CUDA_ERROR_INVALID_CONTEXT;
    }

    /// <summary>
    /// Needs a current context; flags are ignored.
    /// </summary>
    internal static unsafe cudaError_enum cuStreamCreate(CUstream_st** stream, uint flags)
    {
        if (!HasCurrentContext())
        {
            return cudaError_enum.CUDA_ERROR_INVALID_CONTEXT;
        }
        *stream = (CUstream_st*)NewHandle(new StandInStream());
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>
    /// A null stream is the default stream and is always accepted; any other pointer must be a live
    /// stream handle.
    /// </summary>
    internal static unsafe cudaError_enum cuStreamSynchronize(CUstream_st* stream)
    {
        return stream == null || GetHandle<StandInStream>(stream) != null ? cudaError_enum.CUDA_SUCCESS : cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
    }

    /// <summary>
    /// Checks the handle type first, so destroying a handle of another kind fails and does not free
    /// it.
    /// </summary>
    internal static unsafe cudaError_enum cuStreamDestroy_v2(CUstream_st* stream)
    {
        return GetHandle<StandInStream>(stream) != null && FreeHandle(stream) ? cudaError_enum.CUDA_SUCCESS : cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
    }

    /// <summary>
    /// Only the context is recorded; nothing is pushed or made current until cuvidCreateDecoder
    /// uses the lock.
    /// </summary>
    internal static unsafe cudaError_enum cuvidCtxLockCreate(_CUcontextlock_st** contextLock, CUctx_st* context)
    {
        if (GetHandle<StandInContext>(context) == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_CONTEXT;
        }
        *contextLock = (_CUcontextlock_st*)NewHandle(new StandInContextLock { Context = (IntPtr)context });
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>
    /// Codes not listed get a null text and CUDA_ERROR_INVALID_VALUE. Module1.GetCudaErrorString
    /// then reports them as "Unknown CUDA error" followed by the number.
    /// </summary>
    internal static unsafe cudaError_enum cuGetErrorString(cudaError_enum error, sbyte** text)
    {
        string description;
        switch (error)
        {
            case cudaError_enum.CUDA_SUCCESS: description = "no error"; break;
            case cudaError_enum.CUDA_ERROR_INVALID_VALUE: description = "invalid argument"; break;
            case cudaError_enum.CUDA_ERROR_OUT_OF_MEMORY: description = "out of memory"; break;
            case cudaError_enum.CUDA_ERROR_NOT_INITIALIZED: description = "initialization error"; break;
            case cudaError_enum.CUDA_ERROR_NO_DEVICE: description = "no CUDA-capable device is detected"; break;
            case cudaError_enum.CUDA_ERROR_INVALID_DEVICE: description = "invalid device ordinal"; break;
            case cudaError_enum.CUDA_ERROR_INVALID_IMAGE: description = "device kernel image is invalid"; break;
            case cudaError_enum.CUDA_ERROR_INVALID_CONTEXT: description = "invalid device context"; break;
            case cudaError_enum.CUDA_ERROR_MAP_FAILED: description = "mapping of buffer object failed"; break;
            case cudaError_enum.CUDA_ERROR_UNMAP_FAILED: description = "unmapping of buffer object failed"; break;
            case cudaError_enum.CUDA_ERROR_NO_BINARY_FOR_GPU: description = "no kernel image is available for execution on the device"; break;
            case cudaError_enum.CUDA_ERROR_INVALID_HANDLE: description = "invalid resource handle"; break;
            case cudaError_enum.CUDA_ERROR_NOT_FOUND: description = "named symbol not found"; break;
            case cudaError_enum.CUDA_ERROR_NOT_SUPPORTED: description = "operation not supported"; break;
            case cudaError_enum.CUDA_ERROR_UNKNOWN: description = "unknown error"; break;
            default:
                *text = null;
                return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        *text = CachedString((int)error, description);
        return cudaError_enum.CUDA_SUCCESS;
    }

    #endregion

    #region CUDA driver API: memory

    /// <summary>
    /// Writes the pointer even on failure, where Allocate sets it to 0.
    /// </summary>
    internal static unsafe cudaError_enum cuMemAlloc_v2(ulong* pointer, ulong bytes)
    {
        return Allocate(bytes, out *pointer);
    }

    /// <summary>Rows are 256-byte aligned, as the driver aligns them.</summary>
    internal static unsafe cudaError_enum cuMemAllocPitch_v2(ulong* pointer, ulong* pitch, ulong widthInBytes, ulong height, uint elementSizeBytes)
    {
        // Element sizes other than 4, 8 or 16 are refused before anything is allocated.
        if (elementSizeBytes != 4 && elementSizeBytes != 8 && elementSizeBytes != 16)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        // Rounds the row width up to a multiple of 256. For example, 1000 bytes gives 1024, and
        // 1920 gives (1920 + 255) & ~255 = 2048. The allocation is that pitch times height.
        ulong alignedPitch = (widthInBytes + 255) & ~255UL;
        cudaError_enum result = Allocate(alignedPitch * height, out *pointer);
        if (result == cudaError_enum.CUDA_SUCCESS)
        {
            *pitch = alignedPitch;
        }
        return result;
    }

    /// <summary>
    /// Same rules as Free: 0 succeeds, and an unknown pointer or a second free gives
    /// CUDA_ERROR_INVALID_VALUE.
    /// </summary>
    internal static cudaError_enum cuMemFree_v2(ulong pointer)
    {
        return Free(pointer);
    }

    /// <summary>
    /// Only the device end is range-checked; the host source is checked only for null.
    /// </summary>
    internal static unsafe cudaError_enum cuMemcpyHtoD_v2(ulong destination, void* source, ulong bytes)
    {
        if (!IsDeviceRange(destination, bytes) || source == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        Buffer.MemoryCopy(source, (void*)destination, (long)bytes, (long)bytes);
        return cudaError_enum.CUDA_SUCCESS;
    }

    internal static unsafe cudaError_enum cuMemcpyDtoH_v2(void* destination, ulong source, ulong bytes)
    {
        if (!IsDeviceRange(source, bytes) || destination == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        Buffer.MemoryCopy((void*)source, destination, (long)bytes, (long)bytes);
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>
    /// Both ends are resolved and checked before any row is copied, so a bad range on either side
    /// returns CUDA_ERROR_INVALID_VALUE and copies nothing.
    /// </summary>
    internal static unsafe cudaError_enum cuMemcpy2D_v2(CUDA_MEMCPY2D_st* copy)
    {
        byte* source = CopyEnd(copy->srcMemoryType, copy->srcHost, copy->srcDevice, copy->srcArray, copy->srcPitch, copy->srcXInBytes, copy->srcY, copy->WidthInBytes, copy->Height);
        byte* destination = CopyEnd(copy->dstMemoryType, copy->dstHost, copy->dstDevice, copy->dstArray, copy->dstPitch, copy->dstXInBytes, copy->dstY, copy->WidthInBytes, copy->Height);
        if (source == null || destination == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        CopyRows(source, copy->srcPitch, destination, copy->dstPitch, copy->WidthInBytes, copy->Height);
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>The stand-in device runs copies before it returns; the stream only has to be valid.</summary>
    internal static unsafe cudaError_enum cuMemcpy2DAsync_v2(CUDA_MEMCPY2D_st* copy, CUstream_st* stream)
    {
        // A null or live stream goes on to the synchronous copy; an unknown stream returns
        // CUDA_ERROR_INVALID_HANDLE.
        cudaError_enum result = cuStreamSynchronize(stream);
        return result != cudaError_enum.CUDA_SUCCESS ? result : cuMemcpy2D_v2(copy);
    }

    /// <summary>The first byte of one end of a 2D copy, or null when the rows leave its memory.</summary>
    private static unsafe byte* CopyEnd(CUmemorytype_enum type, void* host, ulong device, cudaArray* array, ulong pitch, ulong x, ulong y, ulong widthInBytes, ulong height)
    {
        // Zero height is refused, and so is a width wider than the pitch, because rows would
        // overlap.
        if (height == 0 || widthInBytes > pitch)
        {
            return null;
        }
        // Example: y = 2, x = 16, pitch 256 gives offset 528. Height 3 and width 200 give an
        // extent of 2 × 256 + 200 = 712 bytes from the first byte to the end of the last row.
        ulong offset = y * pitch + x;
        ulong extent = (height - 1) * pitch + widthInBytes;
        switch (type)
        {
            case CUmemorytype_enum.CU_MEMORYTYPE_HOST:
                return host == null ? null : (byte*)host + offset;
            case CUmemorytype_enum.CU_MEMORYTYPE_DEVICE:
                // The whole extent, starting at device + offset, has to lie inside one allocation.
                return IsDeviceRange(device + offset, extent) ? (byte*)device + offset : null;
            case CUmemorytype_enum.CU_MEMORYTYPE_ARRAY:
                StandInArray mapped = GetHandle<StandInArray>(array);
                // The copy pitch must equal the array's locked pitch, and the rectangle must fit
                // its WidthInBytes and Height. The offset is then applied to the locked data
                // pointer.
                return mapped != null && (int)pitch == mapped.Pitch && x + widthInBytes <= (ulong)mapped.WidthInBytes && y + height <= (ulong)mapped.Height
                    ? (byte*)mapped.Data + offset
                    : null;
            default:
                return null;
        }
    }

    #endregion

    #region CUDA driver API: modules

    /// <summary>The stand-in device runs no PTX or cubin: every image is refused.</summary>
    internal static unsafe cudaError_enum cuModuleLoad(CUmod_st** module, sbyte* fileName)
    {
        // After cuInit every load fails with CUDA_ERROR_NO_BINARY_FOR_GPU, which ThrowOnCudaError
        // turns into InvalidOperationException.
        return s_cudaInitialized ? cudaError_enum.CUDA_ERROR_NO_BINARY_FOR_GPU : cudaError_enum.CUDA_ERROR_NOT_INITIALIZED;
    }

    internal static unsafe cudaError_enum cuModuleLoadDataEx(CUmod_st** module, void* image, uint numOptions, CUjit_option_enum* options, void** optionValues)
    {
        return s_cudaInitialized ? cudaError_enum.CUDA_ERROR_NO_BINARY_FOR_GPU : cudaError_enum.CUDA_ERROR_NOT_INITIALIZED;
    }

    /// <summary>As no module loads, no handle is a module.</summary>
    internal static unsafe cudaError_enum cuModuleUnload(CUmod_st* module)
    {
        // The remaining module calls and cuLaunchKernel return CUDA_ERROR_INVALID_HANDLE whatever
        // they are given.
        return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
    }

    internal static unsafe cudaError_enum cuModuleGetFunction(CUfunc_st** function, CUmod_st* module, sbyte* name)
    {
        return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
    }

    internal static unsafe cudaError_enum cuModuleGetTexRef(CUtexref_st** textureReference, CUmod_st* module, sbyte* name)
    {
        return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
    }

    internal static unsafe cudaError_enum cuModuleGetGlobal_v2(ulong* pointer, ulong* bytes, CUmod_st* module, sbyte* name)
    {
        return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
    }

    internal static unsafe cudaError_enum cuLaunchKernel(CUfunc_st* function, uint gridDimX, uint gridDimY, uint gridDimZ, uint blockDimX, uint blockDimY, uint blockDimZ, uint sharedMemBytes, CUstream_st* stream, void** kernelParams, void** extra)
    {
        return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
    }

    #endregion

    #region CUDA runtime API

    /// <summary>
    /// Any driver code not listed becomes cudaErrorUnknown. For example, CUDA_ERROR_INVALID_CONTEXT
    /// from Allocate reaches a cudaMallocPitch caller as cudaErrorUnknown, which cudaGetErrorString
    /// names "unrecognized error code".
    /// </summary>
    private static cudaError ToRuntime(cudaError_enum error)
    {
        switch (error)
        {
            case cudaError_enum.CUDA_SUCCESS: return cudaError.cudaSuccess;
            case cudaError_enum.CUDA_ERROR_OUT_OF_MEMORY: return cudaError.cudaErrorMemoryAllocation;
            case cudaError_enum.CUDA_ERROR_NOT_INITIALIZED: return cudaError.cudaErrorInitializationError;
            case cudaError_enum.CUDA_ERROR_INVALID_DEVICE: return cudaError.cudaErrorInvalidDevice;
            case cudaError_enum.CUDA_ERROR_INVALID_HANDLE: return cudaError.cudaErrorInvalidResourceHandle;
            case cudaError_enum.CUDA_ERROR_INVALID_VALUE: return cudaError.cudaErrorInvalidValue;
            default: return cudaError.cudaErrorUnknown;
        }
    }

    internal static unsafe sbyte* cudaGetErrorString(cudaError error)
    {
        string description;
        switch (error)
        {
            case cudaError.cudaSuccess: description = "no error"; break;
            case cudaError.cudaErrorInvalidValue: description = "invalid argument"; break;
            case cudaError.cudaErrorMemoryAllocation: description = "out of memory"; break;
            case cudaError.cudaErrorInitializationError: description = "initialization error"; break;
            case cudaError.cudaErrorInvalidPitchValue: description = "invalid pitch argument"; break;
            case cudaError.cudaErrorInvalidDevice: description = "invalid device ordinal"; break;
            case cudaError.cudaErrorInvalidResourceHandle: description = "invalid resource handle"; break;
            case cudaError.cudaErrorNoDevice: description = "no CUDA-capable device is detected"; break;
            default: description = "unrecognized error code"; break;
        }
        // Adding 100000 keeps runtime keys apart from the driver codes that cuGetErrorString
        // caches in the same dictionary.
        return CachedString(100000 + (int)error, description);
    }

    /// <summary>
    /// Unlike the driver queries, this does not require cuInit. The name buffer is treated as 256
    /// bytes.
    /// </summary>
    internal static unsafe cudaError cudaGetDeviceProperties(cudaDeviceProp* properties, int device)
    {
        if (device != 0)
        {
            return cudaError.cudaErrorInvalidDevice;
        }
        WriteString(properties->name, 256, StandInGpuName);
        properties->totalGlobalMem = (ulong)StandInGpuMemory;
        properties->major = StandInComputeMajor;
        properties->minor = StandInComputeMinor;
        properties->multiProcessorCount = 10;
        return cudaError.cudaSuccess;
    }

    /// <summary>
    /// Same 256-byte pitch rounding as cuMemAllocPitch, but no element-size check. Driver errors
    /// are translated through ToRuntime.
    /// </summary>
    internal static unsafe cudaError cudaMallocPitch(void** pointer, ulong* pitch, ulong widthInBytes, ulong height)
    {
        ulong alignedPitch = (widthInBytes + 255) & ~255UL;
        ulong device;
        cudaError_enum result = Allocate(alignedPitch * height, out device);
        if (result == cudaError_enum.CUDA_SUCCESS)
        {
            *pointer = (void*)device;
            *pitch = alignedPitch;
        }
        return ToRuntime(result);
    }

    /// <summary>
    /// A null pointer maps to 0, which Free treats as success.
    /// </summary>
    internal static unsafe cudaError cudaFree(void* pointer)
    {
        return ToRuntime(Free((ulong)pointer));
    }

    /// <summary>The stand-in GPU drives every Direct3D adapter.</summary>
    internal static unsafe cudaError cudaD3D9GetDevice(int* device, sbyte* adapterName)
    {
        // After cuInit, device 0 is returned for any adapter name, which is never read.
        if (!s_cudaInitialized)
        {
            return cudaError.cudaErrorInitializationError;
        }
        *device = 0;
        return cudaError.cudaSuccess;
    }

    /// <summary>
    /// Only the pointer's nullness and the ordinal are checked; the device is not recorded.
    /// </summary>
    internal static unsafe cudaError cudaD3D9SetDirect3DDevice(IDirect3DDevice9* d3dDevice, int device)
    {
        if (d3dDevice == null)
        {
            return cudaError.cudaErrorInvalidValue;
        }
        return device == 0 ? cudaError.cudaSuccess : cudaError.cudaErrorInvalidDevice;
    }

    internal static unsafe cudaError cudaGraphicsD3D9RegisterResource(cudaGraphicsResource** resource, IDirect3DResource9* d3dResource, uint flags)
    {
        SharpDX.Direct3D9.Surface surface;
        try
        {
            // The pointer is wrapped as a SharpDX surface that the handle then owns; unregistering
            // disposes it. A pointer SharpDX rejects with ArgumentException becomes
            // cudaErrorInvalidResourceHandle.
            surface = new SharpDX.Direct3D9.Surface((IntPtr)d3dResource);
        }
        catch (ArgumentException)
        {
            return cudaError.cudaErrorInvalidResourceHandle;
        }
        *resource = (cudaGraphicsResource*)NewHandle(new StandInResource { Surface = surface });
        return cudaError.cudaSuccess;
    }

    /// <summary>
    /// Only validates the handle; the flags are not stored.
    /// </summary>
    internal static unsafe cudaError cudaGraphicsResourceSetMapFlags(cudaGraphicsResource* resource, uint flags)
    {
        return GetHandle<StandInResource>(resource) != null ? cudaError.cudaSuccess : cudaError.cudaErrorInvalidResourceHandle;
    }

    internal static unsafe cudaError cudaGraphicsUnregisterResource(cudaGraphicsResource* resource)
    {
        StandInResource registered = GetHandle<StandInResource>(resource);
        if (registered == null)
        {
            return cudaError.cudaErrorInvalidResourceHandle;
        }
        // A resource still mapped is unmapped first, so its surface is unlocked and its array
        // handle freed before the surface is disposed.
        if (registered.MappedArray != IntPtr.Zero)
        {
            cudaGraphicsUnmapResources(1, &resource, null);
        }
        registered.Surface.Dispose();
        FreeHandle(resource);
        return cudaError.cudaSuccess;
    }

    /// <summary>Mapping locks the Direct3D surface, so CUDA writes reach its memory until it is unmapped.</summary>
    internal static unsafe cudaError cudaGraphicsMapResources(int count, cudaGraphicsResource** resources, CUstream_st* stream)
    {
        // Mapping a resource that is already mapped fails with cudaErrorInvalidResourceHandle.
        for (int i = 0; i < count; i++)
        {
            StandInResource registered = GetHandle<StandInResource>(resources[i]);
            if (registered == null || registered.MappedArray != IntPtr.Zero)
            {
                return cudaError.cudaErrorInvalidResourceHandle;
            }
            // The surface stays locked until cudaGraphicsUnmapResources, and the array built below
            // points straight at the locked memory.
            SharpDX.DataRectangle locked = registered.Surface.LockRectangle(SharpDX.Direct3D9.LockFlags.None);
            SharpDX.Direct3D9.SurfaceDescription description = registered.Surface.Description;
            registered.MappedArray = NewHandle(new StandInArray
            {
                Data = locked.DataPointer,
                Pitch = locked.Pitch,
                WidthInBytes = description.Width * 4,
                Height = description.Height,
            });
        }
        return cudaError.cudaSuccess;
    }

    internal static unsafe cudaError cudaGraphicsSubResourceGetMappedArray(cudaArray** array, cudaGraphicsResource* resource, uint arrayIndex, uint mipLevel)
    {
        StandInResource registered = GetHandle<StandInResource>(resource);
        // Only array 0 at mip level 0 exists, and only while the resource is mapped.
        if (registered == null || registered.MappedArray == IntPtr.Zero || arrayIndex != 0 || mipLevel != 0)
        {
            return cudaError.cudaErrorInvalidResourceHandle;
        }
        *array = (cudaArray*)registered.MappedArray;
        return cudaError.cudaSuccess;
    }

    internal static unsafe cudaError cudaGraphicsUnmapResources(int count, cudaGraphicsResource** resources, CUstream_st* stream)
    {
        for (int i = 0; i < count; i++)
        {
            StandInResource registered = GetHandle<StandInResource>(resources[i]);
            if (registered == null || registered.MappedArray == IntPtr.Zero)
            {
                return cudaError.cudaErrorInvalidResourceHandle;
            }
            // Unlocks the surface and frees the array handle. An array pointer obtained earlier
            // then fails GetHandle, and copies to it are refused.
            registered.Surface.UnlockRectangle();
            FreeHandle((void*)registered.MappedArray);
            registered.MappedArray = IntPtr.Zero;
        }
        return cudaError.cudaSuccess;
    }

    internal static unsafe cudaError cudaMemcpy2DToArray(cudaArray* destination, ulong wOffset, ulong hOffset, void* source, ulong sourcePitch, ulong widthInBytes, ulong height, cudaMemcpyKind kind)
    {
        StandInArray array = GetHandle<StandInArray>(destination);
        if (array == null)
        {
            return cudaError.cudaErrorInvalidResourceHandle;
        }
        // Example: for an array of 7680 bytes by 1080 rows, wOffset 0 with widthInBytes 7680 fits,
        // and wOffset 4 with the same width does not. The source pitch must also be at least the
        // width.
        if (wOffset + widthInBytes > (ulong)array.WidthInBytes || hOffset + height > (ulong)array.Height || widthInBytes > sourcePitch)
        {
            return cudaError.cudaErrorInvalidValue;
        }
        // Only a device-to-device source is checked against the allocations; any other kind is
        // read as given.
        if (kind == cudaMemcpyKind.cudaMemcpyDeviceToDevice && !IsDeviceRange((ulong)source, (height - 1) * sourcePitch + widthInBytes))
        {
            return cudaError.cudaErrorInvalidValue;
        }
        // The destination starts at row hOffset and byte wOffset of the locked surface and steps
        // by the array's pitch.
        CopyRows((byte*)source, sourcePitch, (byte*)array.Data + hOffset * (ulong)array.Pitch + wOffset, (ulong)array.Pitch, widthInBytes, height);
        return cudaError.cudaSuccess;
    }

    #endregion

    #region NVCUVID

    /// <summary>
    /// Only three codecs decode here. Module1.ToCudaCodec also yields MPEG4 and MPEG2, and those
    /// reach CUDA_ERROR_NOT_SUPPORTED in the parser and decoder create calls.
    /// </summary>
    private static DeviceCodec? ToDeviceCodec(cudaVideoCodec_enum codec)
    {
        switch (codec)
        {
            case cudaVideoCodec_enum.cudaVideoCodec_H264: return DeviceCodec.H264;
            case cudaVideoCodec_enum.cudaVideoCodec_HEVC: return DeviceCodec.Hevc;
            case cudaVideoCodec_enum.cudaVideoCodec_JPEG: return DeviceCodec.Jpeg;
            default: return null;
        }
    }

    internal static unsafe cudaError_enum cuvidCreateVideoParser(void** parser, _CUVIDPARSERPARAMS* parameters)
    {
        DeviceCodec? codec = ToDeviceCodec(parameters->CodecType);
        if (codec == null)
        {
            return cudaError_enum.CUDA_ERROR_NOT_SUPPORTED;
        }
        // All three callbacks are required, since cuvidParseVideoData calls each one without a
        // null check.
        if (parameters->pfnSequenceCallback == IntPtr.Zero || parameters->pfnDecodePicture == IntPtr.Zero || parameters->pfnDisplayPicture == IntPtr.Zero)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        *parser = (void*)NewHandle(new StandInParser
        {
            Parameters = *parameters,
            Codec = codec.Value,
            Surfaces = (int)Math.Max(1u, parameters->ulMaxNumDecodeSurfaces),
            SequenceCallback = Marshal.GetDelegateForFunctionPointer<PFNVIDSEQUENCECALLBACK>(parameters->pfnSequenceCallback),
            DecodeCallback = Marshal.GetDelegateForFunctionPointer<PFNVIDDECODECALLBACK>(parameters->pfnDecodePicture),
            DisplayCallback = Marshal.GetDelegateForFunctionPointer<PFNVIDDISPLAYCALLBACK>(parameters->pfnDisplayPicture),
        });
        return cudaError_enum.CUDA_SUCCESS;
    }

    internal static unsafe cudaError_enum cuvidDestroyVideoParser(void* parser)
    {
        // The handle must be a parser; any other kind or a stale handle gives
        // CUDA_ERROR_INVALID_HANDLE and is not freed.
        return GetHandle<StandInParser>(parser) != null && FreeHandle(parser) ? cudaError_enum.CUDA_SUCCESS : cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
    }

    /// <summary>
    /// Reads the packet's headers: a new sequence goes to the sequence callback, each picture to the decode callback,
    /// and pictures leave for the display callback once more than the display delay wait (JPEG pictures at once);
    /// the end of the stream shows the rest. A callback that returns 0 stops the parse with an error.
    /// </summary>
    internal static unsafe cudaError_enum cuvidParseVideoData(void* parser, _CUVIDSOURCEDATAPACKET* packet)
    {
        StandInParser state = GetHandle<StandInParser>(parser);
        if (state == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
        }
        // pUserData goes unchanged as the first argument of every callback.
        void* userData = state.Parameters.pUserData;
        if (packet->payload_size > 0)
        {
            // The payload is copied into a managed array; the bitstream pointer passed to the
            // decode callback points into this copy.
            var data = new byte[packet->payload_size];
            Marshal.Copy((IntPtr)packet->payload, data, 0, data.Length);
            AccessUnit unit;
            try
            {
                unit = AccessUnit.Parse(state.Codec, data, 0, data.Length);
            }
            catch (FormatException)
            {
                // A payload AccessUnit.Parse cannot read ends the call with
                // CUDA_ERROR_INVALID_VALUE before any callback runs.
                return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
            }
            // The sequence callback runs only when SameFormat reports a change from the stored
            // header; the new header is stored before the callback.
            if (unit.Sequence != null && !unit.Sequence.SameFormat(state.Sequence))
            {
                state.Sequence = unit.Sequence;
                CUVIDEOFORMAT format = new CUVIDEOFORMAT
                {
                    codec = state.Parameters.CodecType,
                    coded_width = (uint)unit.Sequence.CodedWidth,
                    coded_height = (uint)unit.Sequence.CodedHeight,
                    display_left = unit.Sequence.CropLeft,
                    display_top = unit.Sequence.CropTop,
                    display_right = unit.Sequence.CropRight,
                    display_bottom = unit.Sequence.CropBottom,
                    min_num_decode_surfaces = (byte)Math.Min(255, unit.Sequence.ReferenceFrames + 4),
                    display_aspect_ratio_x = unit.Sequence.DisplayWidth,
                    display_aspect_ratio_y = unit.Sequence.DisplayHeight,
                };
                int surfaces = state.SequenceCallback(userData, &format);
                if (surfaces == 0)
                {
                    return cudaError_enum.CUDA_ERROR_UNKNOWN;
                }
                // The ring keeps whichever is larger: the callback's count or the parser's own
                // maximum. For example, a callback returning 8 with ulMaxNumDecodeSurfaces 20
                // gives 20, and 8 with 0 gives 8.
                state.Surfaces = Math.Max(surfaces, (int)Math.Max(1u, state.Parameters.ulMaxNumDecodeSurfaces));
            }
            // Pictures that arrive before any sequence header are neither decoded nor displayed.
            if (state.Sequence != null)
            {
                // JPEG pictures are displayed as soon as they are decoded; other codecs hold up to
                // ulMaxDisplayDelay pictures back.
                int delay = state.Codec == DeviceCodec.Jpeg ? 0 : (int)state.Parameters.ulMaxDisplayDelay;
                fixed (byte* bitstream = data)
                {
                    for (int i = 0; i < unit.Pictures; i++)
                    {
                        var picture = new _CUVIDPICPARAMS
                        {
                            PicWidthInMbs = state.Sequence.CodedWidth / 16,
                            FrameHeightInMbs = state.Sequence.CodedHeight / 16,
                            CurrPicIdx = state.NextSurface,
                            intra_pic_flag = state.Codec == DeviceCodec.Jpeg ? 1 : 0,
                            nBitstreamDataLen = (uint)data.Length,
                            pBitstreamData = bitstream,
                        };
                        // Surfaces are reused in a ring. With 3 surfaces the indices run 0, 1, 2,
                        // 0, and so on.
                        state.NextSurface = (state.NextSurface + 1) % state.Surfaces;
                        if (state.DecodeCallback(userData, &picture) == 0)
                        {
                            return cudaError_enum.CUDA_ERROR_UNKNOWN;
                        }
                        // The timestamp is passed on only when the packet sets the timestamp flag;
                        // otherwise it is 0.
                        state.Pending.Enqueue(new _CUVIDPARSERDISPINFO
                        {
                            picture_index = picture.CurrPicIdx,
                            progressive_frame = 1,
                            timestamp = (packet->flags & CUVID_PKT_TIMESTAMP) != 0 ? packet->timestamp : 0,
                        });
                        // With a delay of 2, the third picture's arrival releases the first, so at
                        // most two pictures stay queued between packets.
                        while (state.Pending.Count > delay)
                        {
                            _CUVIDPARSERDISPINFO display = state.Pending.Dequeue();
                            if (state.DisplayCallback(userData, &display) == 0)
                            {
                                return cudaError_enum.CUDA_ERROR_UNKNOWN;
                            }
                        }
                    }
                }
            }
        }
        // Runs even for an empty payload, so a packet with only the end flag flushes every queued
        // picture in order.
        if ((packet->flags & CUVID_PKT_ENDOFSTREAM) != 0)
        {
            while (state.Pending.Count > 0)
            {
                _CUVIDPARSERDISPINFO display = state.Pending.Dequeue();
                if (state.DisplayCallback(userData, &display) == 0)
                {
                    return cudaError_enum.CUDA_ERROR_UNKNOWN;
                }
            }
        }
        return cudaError_enum.CUDA_SUCCESS;
    }

    internal static unsafe cudaError_enum cuvidCreateDecoder(void** decoder, _CUVIDDECODECREATEINFO* info)
    {
        DeviceCodec? codec = ToDeviceCodec(info->CodecType);
        if (codec == null)
        {
            return cudaError_enum.CUDA_ERROR_NOT_SUPPORTED;
        }
        // Each side must be between 1 and 8192, and at least one decode surface is required.
        if (info->ulWidth == 0 || info->ulHeight == 0 || info->ulWidth > 8192 || info->ulHeight > 8192 || info->ulNumDecodeSurfaces == 0)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        // Without a lock, a context must be current on this thread; with one, the lock handle must
        // be live.
        if (info->vidLock == null ? !HasCurrentContext() : GetHandle<StandInContextLock>(info->vidLock) == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_CONTEXT;
        }
        if (info->vidLock != null)
        {
            // The lock's context is pushed for the allocations below, and the finally block pops
            // it on every return.
            Contexts.Push(GetHandle<StandInContextLock>(info->vidLock).Context);
        }
        try
        {
            var state = new StandInDecoder
            {
                Codec = codec.Value,
                Sequence = new SequenceHeader(codec.Value, (int)info->ulWidth, (int)info->ulHeight, info->display_left, info->display_top,
                    info->display_right > 0 ? info->display_right : (int)info->ulWidth, info->display_bottom > 0 ? info->display_bottom : (int)info->ulHeight, 1),
                Surfaces = new ulong[info->ulNumDecodeSurfaces],
                Mapped = new bool[info->ulNumDecodeSurfaces],
                MaxMapped = (int)Math.Max(1u, info->ulNumOutputSurfaces),
                Pitch = (int)((info->ulWidth + 255) & ~255u),
            };
            for (int i = 0; i < state.Surfaces.Length; i++)
            {
                // NV12 size: a full-height luma plane plus a half-height chroma plane, both at
                // Pitch. For example, 1920 × 1080 gives pitch 2048 and 2048 × 1080 × 3 / 2 =
                // 3317760 bytes per surface.
                cudaError_enum result = Allocate((ulong)state.Pitch * info->ulHeight * 3 / 2, out state.Surfaces[i]);
                if (result != cudaError_enum.CUDA_SUCCESS)
                {
                    // If any surface fails to allocate, the ones already allocated are freed and
                    // the error, usually out of memory, is returned.
                    for (int j = 0; j < i; j++)
                    {
                        Free(state.Surfaces[j]);
                    }
                    return result;
                }
            }
            *decoder = (void*)NewHandle(state);
            return cudaError_enum.CUDA_SUCCESS;
        }
        finally
        {
            if (info->vidLock != null)
            {
                Contexts.Pop();
            }
        }
    }

    internal static unsafe cudaError_enum cuvidDestroyDecoder(void* decoder)
    {
        StandInDecoder state = GetHandle<StandInDecoder>(decoder);
        if (state == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
        }
        // Frees every surface, including any still mapped.
        foreach (ulong surface in state.Surfaces)
        {
            Free(surface);
        }
        FreeHandle(decoder);
        return cudaError_enum.CUDA_SUCCESS;
    }

    /// <summary>Decodes the picture into its surface: a JPEG for real, other pictures in the stream's size, grey.</summary>
    internal static unsafe cudaError_enum cuvidDecodePicture(void* decoder, _CUVIDPICPARAMS* picture)
    {
        StandInDecoder state = GetHandle<StandInDecoder>(decoder);
        if (state == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
        }
        // The index must name an existing surface, and bitstream data must be present.
        if (picture->CurrPicIdx < 0 || picture->CurrPicIdx >= state.Surfaces.Length || picture->pBitstreamData == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        byte[] jpeg = null;
        if (state.Codec == DeviceCodec.Jpeg)
        {
            var data = new byte[picture->nBitstreamDataLen];
            Marshal.Copy((IntPtr)picture->pBitstreamData, data, 0, data.Length);
            // For JPEG the picture's own bitstream is parsed again to get the image bytes for
            // PictureWriter.
            jpeg = AccessUnit.Parse(DeviceCodec.Jpeg, data, 0, data.Length).Jpeg;
        }
        byte* luma = (byte*)state.Surfaces[picture->CurrPicIdx];
        // The chroma plane starts right after the luma plane, at Pitch × CodedHeight bytes past
        // the surface start.
        PictureWriter.WriteNv12(state.Sequence, jpeg, luma, luma + (long)state.Pitch * state.Sequence.CodedHeight, state.Pitch);
        return cudaError_enum.CUDA_SUCCESS;
    }

    internal static unsafe cudaError_enum cuvidMapVideoFrame64(void* decoder, int pictureIndex, ulong* devicePointer, uint* pitch, _CUVIDPROCPARAMS* parameters)
    {
        StandInDecoder state = GetHandle<StandInDecoder>(decoder);
        if (state == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
        }
        // Mapping a surface that is already mapped fails with CUDA_ERROR_INVALID_VALUE.
        if (pictureIndex < 0 || pictureIndex >= state.Surfaces.Length || state.Mapped[pictureIndex])
        {
            return cudaError_enum.CUDA_ERROR_INVALID_VALUE;
        }
        int mapped = 0;
        foreach (bool isMapped in state.Mapped)
        {
            mapped += isMapped ? 1 : 0;
        }
        // Once MaxMapped surfaces are mapped, another map fails with CUDA_ERROR_MAP_FAILED. With
        // VideoDecoder's 2 output surfaces, a third map fails until one is unmapped.
        if (mapped >= state.MaxMapped)
        {
            return cudaError_enum.CUDA_ERROR_MAP_FAILED;
        }
        // The returned pointer is the surface buffer itself; writes through it change the decoded
        // picture.
        state.Mapped[pictureIndex] = true;
        *devicePointer = state.Surfaces[pictureIndex];
        *pitch = (uint)state.Pitch;
        return cudaError_enum.CUDA_SUCCESS;
    }

    internal static unsafe cudaError_enum cuvidUnmapVideoFrame64(void* decoder, ulong devicePointer)
    {
        StandInDecoder state = GetHandle<StandInDecoder>(decoder);
        if (state == null)
        {
            return cudaError_enum.CUDA_ERROR_INVALID_HANDLE;
        }
        // Looks the surface up by the pointer that cuvidMapVideoFrame64 returned. Any other
        // pointer, or a surface that is not mapped, gives CUDA_ERROR_UNMAP_FAILED.
        int index = Array.IndexOf(state.Surfaces, devicePointer);
        if (index < 0 || !state.Mapped[index])
        {
            return cudaError_enum.CUDA_ERROR_UNMAP_FAILED;
        }
        state.Mapped[index] = false;
        return cudaError_enum.CUDA_SUCCESS;
    }

    #endregion

    #region NVAPI

    /// <summary>
    /// Created once when the class initializes. CheckNvApi accepts only these exact pointers, so
    /// only handles returned by the enumeration calls pass.
    /// </summary>
    private static readonly IntPtr s_physicalGpu = NewHandle(new StandInGpu());
    private static readonly IntPtr s_logicalGpu = NewHandle(new StandInGpu());
    private static readonly IntPtr s_display = NewHandle(new StandInGpu());

    /// <summary>
    /// No failure path exists; after this call every NVAPI query can succeed.
    /// </summary>
    internal static _NvAPI_Status NvAPI_Initialize()
    {
        s_nvApiInitialized = true;
        return _NvAPI_Status.NVAPI_OK;
    }

    private static unsafe _NvAPI_Status CheckNvApi(void* handle, IntPtr expected)
    {
        if (!s_nvApiInitialized)
        {
            return _NvAPI_Status.NVAPI_API_NOT_INITIALIZED;
        }
        // Returns NVAPI_API_NOT_INITIALIZED before NvAPI_Initialize, otherwise
        // NVAPI_INVALID_HANDLE for any pointer but the expected one.
        return (IntPtr)handle == expected ? _NvAPI_Status.NVAPI_OK : _NvAPI_Status.NVAPI_INVALID_HANDLE;
    }

    internal static unsafe _NvAPI_Status NvAPI_EnumPhysicalGPUs(NvPhysicalGpuHandle__** handles, uint* count)
    {
        if (!s_nvApiInitialized)
        {
            return _NvAPI_Status.NVAPI_API_NOT_INITIALIZED;
        }
        // Writes only the first slot and reports a count of 1.
        handles[0] = (NvPhysicalGpuHandle__*)s_physicalGpu;
        *count = 1;
        return _NvAPI_Status.NVAPI_OK;
    }

    internal static unsafe _NvAPI_Status NvAPI_GPU_GetGPUType(NvPhysicalGpuHandle__* gpu, _NV_GPU_TYPE* type)
    {
        _NvAPI_Status result = CheckNvApi(gpu, s_physicalGpu);
        if (result == _NvAPI_Status.NVAPI_OK)
        {
            *type = _NV_GPU_TYPE.NV_SYSTEM_TYPE_DGPU;
        }
        return result;
    }

    internal static unsafe _NvAPI_Status NvAPI_EnumNvidiaDisplayHandle(uint index, NvDisplayHandle__** display)
    {
        if (!s_nvApiInitialized)
        {
            return _NvAPI_Status.NVAPI_API_NOT_INITIALIZED;
        }
        // Index 0 is the only display; any higher index ends the enumeration.
        if (index > 0)
        {
            return _NvAPI_Status.NVAPI_END_ENUMERATION;
        }
        *display = (NvDisplayHandle__*)s_display;
        return _NvAPI_Status.NVAPI_OK;
    }

    internal static unsafe _NvAPI_Status NvAPI_GetAssociatedNvidiaDisplayName(NvDisplayHandle__* display, sbyte* name)
    {
        _NvAPI_Status result = CheckNvApi(display, s_display);
        if (result == _NvAPI_Status.NVAPI_OK)
        {
            // The name buffer is treated as 64 bytes.
            WriteString(name, 64, @"\\.\DISPLAY1");
        }
        return result;
    }

    internal static unsafe _NvAPI_Status NvAPI_GetPhysicalGPUsFromDisplay(NvDisplayHandle__* display, NvPhysicalGpuHandle__** handles, uint* count)
    {
        _NvAPI_Status result = CheckNvApi(display, s_display);
        if (result == _NvAPI_Status.NVAPI_OK)
        {
            handles[0] = (NvPhysicalGpuHandle__*)s_physicalGpu;
            *count = 1;
        }
        return result;
    }

    internal static unsafe _NvAPI_Status NvAPI_GetLogicalGPUFromDisplay(NvDisplayHandle__* display, NvLogicalGpuHandle__** logicalGpu)
    {
        _NvAPI_Status result = CheckNvApi(display, s_display);
        if (result == _NvAPI_Status.NVAPI_OK)
        {
            *logicalGpu = (NvLogicalGpuHandle__*)s_logicalGpu;
        }
        return result;
    }

    internal static unsafe _NvAPI_Status NvAPI_GetLogicalGPUFromPhysicalGPU(NvPhysicalGpuHandle__* gpu, NvLogicalGpuHandle__** logicalGpu)
    {
        _NvAPI_Status result = CheckNvApi(gpu, s_physicalGpu);
        if (result == _NvAPI_Status.NVAPI_OK)
        {
            *logicalGpu = (NvLogicalGpuHandle__*)s_logicalGpu;
        }
        return result;
    }

    internal static unsafe _NvAPI_Status NvAPI_GetErrorMessage(_NvAPI_Status status, sbyte* description)
    {
        // Works without initialization. A defined status is written as its enum name, and an
        // unknown value such as 12345 as "NVAPI_ERROR (12345)". Either text is cut to 63
        // characters to fit the 64-byte buffer that ThrowOnNvApiFailure allocates.
        string name = Enum.IsDefined(typeof(_NvAPI_Status), status) ? status.ToString() : "NVAPI_ERROR (" + (int)status + ")";
        WriteString(description, 64, name);
        return _NvAPI_Status.NVAPI_OK;
    }

    internal static unsafe _NvAPI_Status NvAPI_SYS_GetDriverAndBranchVersion(uint* driverVersion, sbyte* branch)
    {
        if (!s_nvApiInitialized)
        {
            return _NvAPI_Status.NVAPI_API_NOT_INITIALIZED;
        }
        *driverVersion = StandInDriverVersion;
        // The branch buffer is treated as 64 bytes.
        WriteString(branch, 64, "r470_00");
        return _NvAPI_Status.NVAPI_OK;
    }

    internal static unsafe _NvAPI_Status NvAPI_GPU_GetBusId(NvPhysicalGpuHandle__* gpu, uint* busId)
    {
        _NvAPI_Status result = CheckNvApi(gpu, s_physicalGpu);
        if (result == _NvAPI_Status.NVAPI_OK)
        {
            *busId = 1;
        }
        return result;
    }

    internal static unsafe _NvAPI_Status NvAPI_GPU_GetBusSlotId(NvPhysicalGpuHandle__* gpu, uint* slotId)
    {
        _NvAPI_Status result = CheckNvApi(gpu, s_physicalGpu);
        if (result == _NvAPI_Status.NVAPI_OK)
        {
            *slotId = 0;
        }
        return result;
    }

    /// <summary>Memory in kilobytes; what is free is what the stand-in device has not handed out.</summary>
    internal static unsafe _NvAPI_Status NvAPI_GPU_GetMemoryInfo(NvPhysicalGpuHandle__* gpu, NV_DISPLAY_DRIVER_MEMORY_INFO_V3* memoryInfo)
    {
        _NvAPI_Status result = CheckNvApi(gpu, s_physicalGpu);
        if (result == _NvAPI_Status.NVAPI_OK)
        {
            uint totalKilobytes = (uint)(StandInGpuMemory / 1024);
            // Free memory is the cap less what Allocate has handed out. For example, one
            // 3317760-byte surface leaves (4294967296 − 3317760) / 1024 = 4191064 of 4194304
            // kilobytes.
            uint freeKilobytes = (uint)((StandInGpuMemory - StandInMemoryInUse) / 1024);
            memoryInfo->dedicatedVideoMemory = totalKilobytes;
            memoryInfo->availableDedicatedVideoMemory = totalKilobytes;
            memoryInfo->systemVideoMemory = 0;
            memoryInfo->sharedSystemMemory = 0;
            memoryInfo->curAvailableDedicatedVideoMemory = freeKilobytes;
        }
        return result;
    }

    /// <summary>The stand-in GPU keeps no performance-state counters.</summary>
    internal static unsafe _NvAPI_Status NvAPI_GPU_GetDynamicPstatesInfoEx(NvPhysicalGpuHandle__* gpu, NV_GPU_DYNAMIC_PSTATES_INFO_EX* info)
    {
        _NvAPI_Status result = CheckNvApi(gpu, s_physicalGpu);
        // A valid handle still gets NVAPI_NOT_SUPPORTED, so a caller that passes the status to
        // ThrowOnNvApiFailure gets an InvalidOperationException.
        return result == _NvAPI_Status.NVAPI_OK ? _NvAPI_Status.NVAPI_NOT_SUPPORTED : result;
    }

    #endregion
}
