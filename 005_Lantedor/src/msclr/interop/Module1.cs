/*
 * Bridges managed code to the native NVIDIA driver, CUDA and NVAPI calls that Module1 exposes.
 * NvApi and Cuda are thin static pass-throughs. NvApi returns NVAPI status codes unchanged. Most
 * Cuda wrappers hand each result code to Module1.ThrowOnCudaError, the driver or the runtime
 * calls. CudaContext owns a native context, its CudaModule and a lazily built NV12-to-ARGB kernel,
 * and releases them under one lock that it shares with SafeExecute and SetContext.
 * LantedorNvidiaCudaContextReference holds an optional reference count on an ICudaContext and
 * refuses access once disposed, while the msclr and std types acquire on construction and release
 * on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.ManagedCuda;
using Lantedor.Media.Common;
using Lantedor.Memory;

namespace msclr.interop
{
    internal class context_node_base
    {
        /// <summary>
        /// Static and writable, so every class deriving from context_node_base shares this single
        /// flag.
        /// </summary>
        public static bool _Needs_Context = true;
    }

    /// <summary>
    /// Owns the native memory at _ptr and releases it through Module1.DeleteArray whether it is disposed or
    /// finalized; Dispose() suppresses finalization afterwards, so the explicit path is the one
    /// that releases it.
    /// </summary>
    internal class NativeBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void FreeOnDispose()
        {
            Module1.DeleteArray(_ptr);
        }

        private unsafe void FreeOnFinalize()
        {
            Module1.DeleteArray(_ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeOnDispose();
            }
            else
            {
                FreeOnFinalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class UnmanagedUnicodeString : context_node_base, IDisposable
    {
        private IntPtr _ip;

        /// <summary>
        /// Copies _from_object into a new UTF-16 HGlobal block and writes its address through
        /// _to_object, so the caller's char* stays valid only until this object is disposed. A null
        /// string yields IntPtr.Zero, which leaves the caller with a null pointer and makes
        /// FreeString skip the free.
        /// </summary>
        public unsafe UnmanagedUnicodeString(char** _to_object, string _from_object)
        {
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        private void FreeOnDispose()
        {
            FreeString();
        }

        private void FreeString()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeOnDispose();
            }
            else
            {
                FreeString();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Collects objects in _clean_up_list and disposes the IDisposable ones when the context itself
    /// is disposed, tying their lifetime to this object.
    /// </summary>
    internal class marshal_context : IDisposable
    {
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        private void CleanUp()
        {
            // Walks the list in insertion order; entries that aren't IDisposable are skipped
            // rather than rejected.
            LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    if (enumerator.Current is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }
                while (enumerator.MoveNext());
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The list is only walked on explicit disposal; during finalization the listed objects
            // may already have been finalized, so they are not touched.
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Delegates to Module1.CToDotNetString; the result is a managed string, so nothing is added to the
        /// clean-up list.
        /// </summary>
        public unsafe string ConvertToString(sbyte** _from)
        {
            return Module1.CToDotNetString(*_from);
        }

        public class ContextTag
        {
        }

        public class StringMarshaller
        {
            public static unsafe string marshal_as(sbyte** _from, LinkedList<object> _clean_up_list)
            {
                return Module1.CToDotNetString(*_from);
            }
        }
    }
}

namespace msclr
{
    internal struct _detail_class
    {
        public static string _safe_true = dummy_struct.dummy_string;

        public static string _safe_false = null;

        public struct dummy_struct
        {
            public static readonly string dummy_string = "";
        }
    }
}

/// <summary>
/// Static pass-throughs to NVAPI: each casts IntPtr handles to the typed NVAPI handle pointers and
/// returns the status as is, so none of them checks for NVAPI_OK and every caller must do so
/// itself.
/// </summary>
public class NvApi
{
    /// <summary>
    /// NVAPI requires this before any other NVAPI call; NvidiaDriver.InitializeNvidiaApi reaches
    /// the same entry point.
    /// </summary>
    public static _NvAPI_Status Initialize()
    {
        return Module1.NvAPI_Initialize();
    }

    public static unsafe _NvAPI_Status GPU_GetDynamicPstatesInfoEx(IntPtr hPhysicalGpu, IntPtr pDynamicPstatesInfoEx)
    {
        return Module1.NvAPI_GPU_GetDynamicPstatesInfoEx((NvPhysicalGpuHandle__*)hPhysicalGpu.ToPointer(), (NV_GPU_DYNAMIC_PSTATES_INFO_EX*)pDynamicPstatesInfoEx.ToPointer());
    }

    public static unsafe _NvAPI_Status GetGPUType(IntPtr hPhysicalGpu, _NV_GPU_TYPE* pGpuType)
    {
        return Module1.NvAPI_GPU_GetGPUType((NvPhysicalGpuHandle__*)hPhysicalGpu.ToPointer(), pGpuType);
    }

    /// <summary>
    /// nvGPUHandle must point at an array large enough for every physical GPU the display can
    /// report; pGpuCount receives how many entries were filled.
    /// </summary>
    public static unsafe _NvAPI_Status GetPhysicalGPUsFromDisplay(IntPtr hNvDisp, void** nvGPUHandle, uint* pGpuCount)
    {
        return Module1.NvAPI_GetPhysicalGPUsFromDisplay((NvDisplayHandle__*)hNvDisp.ToPointer(), (NvPhysicalGpuHandle__**)nvGPUHandle, pGpuCount);
    }

    public static unsafe _NvAPI_Status GetLogicalGPUFromDisplay(IntPtr hNvDisp, IntPtr pLogicalGPU)
    {
        return Module1.NvAPI_GetLogicalGPUFromDisplay((NvDisplayHandle__*)hNvDisp.ToPointer(), (NvLogicalGpuHandle__**)pLogicalGPU.ToPointer());
    }

    public static unsafe _NvAPI_Status EnumNvidiaDisplayHandle(uint thisEnum, IntPtr pNvDispHandle)
    {
        return Module1.NvAPI_EnumNvidiaDisplayHandle(thisEnum, (NvDisplayHandle__**)pNvDispHandle.ToPointer());
    }

    public static unsafe _NvAPI_Status GetAssociatedNvidiaDisplayName(IntPtr NvDispHandle, sbyte* szDisplayName)
    {
        return Module1.NvAPI_GetAssociatedNvidiaDisplayName((NvDisplayHandle__*)NvDispHandle.ToPointer(), szDisplayName);
    }

    public static unsafe _NvAPI_Status GetErrorMessage(_NvAPI_Status nr, sbyte* szDesc)
    {
        return Module1.NvAPI_GetErrorMessage(nr, szDesc);
    }

    public static unsafe _NvAPI_Status EnumPhysicalGPUs(void** nvGPUHandle, uint* pGpuCount)
    {
        return Module1.NvAPI_EnumPhysicalGPUs((NvPhysicalGpuHandle__**)nvGPUHandle, pGpuCount);
    }

    public static unsafe _NvAPI_Status GetLogicalGPUFromPhysicalGPU(IntPtr hPhysicalGpu, IntPtr pLogicalGPU)
    {
        return Module1.NvAPI_GetLogicalGPUFromPhysicalGPU((NvPhysicalGpuHandle__*)hPhysicalGpu.ToPointer(), (NvLogicalGpuHandle__**)pLogicalGPU.ToPointer());
    }

    public static unsafe _NvAPI_Status GetDriverAndBranchVersion(uint* pDriverVersion, sbyte* szBuildBranchString)
    {
        return Module1.NvAPI_SYS_GetDriverAndBranchVersion(pDriverVersion, szBuildBranchString);
    }

    public static unsafe _NvAPI_Status GetBusId(NvPhysicalGpuHandle__* physicalGpu, uint* busId)
    {
        return Module1.NvAPI_GPU_GetBusId(physicalGpu, busId);
    }

    public static unsafe _NvAPI_Status GetBusSlotId(NvPhysicalGpuHandle__* physicalGpu, uint* slotId)
    {
        return Module1.NvAPI_GPU_GetBusSlotId(physicalGpu, slotId);
    }

    public static unsafe _NvAPI_Status GetMemoryInfo(NvPhysicalGpuHandle__* physicalGpu, NV_DISPLAY_DRIVER_MEMORY_INFO_V2* memoryInfo)
    {
        return Module1.NvAPI_GPU_GetMemoryInfo(physicalGpu, (NV_DISPLAY_DRIVER_MEMORY_INFO_V3*)memoryInfo);
    }
}

/// <summary>
/// Holds the monitor of pObject from construction until Dispose, for use in a using block.
/// Monitor.Exit throws SynchronizationLockException unless the exiting thread owns the lock, so it
/// must be disposed on the thread that constructed it.
/// </summary>
internal class AutoLock : IDisposable
{
    private object m_pObject;

    public AutoLock(object pObject)
    {
        m_pObject = pObject;
        Monitor.Enter(m_pObject);
    }

    private void Unlock()
    {
        Monitor.Exit(m_pObject);
    }

    /// <summary>
    /// Finalization never releases the monitor: a finalizer runs on the finalizer thread, which
    /// does not own it.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Unlock();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

public sealed partial class CudaContextSelect : IDisposable
{
    private unsafe CUctx_st* m_pCtx;

    /// <summary>
    /// Pushes pCtx onto the calling thread's CUDA context stack, making it current for this thread;
    /// the result of cuCtxPushCurrent_v2 is not checked here.
    /// </summary>
    public unsafe CudaContextSelect(CUctx_st* pCtx)
    {
        m_pCtx = pCtx;
        Module1.cuCtxPushCurrent_v2(m_pCtx);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

namespace Lantedor.Nvidia
{
    public class OutOfGpuMemoryException : Exception
    {
        public OutOfGpuMemoryException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Owns a loaded CUDA module handle: GetFunction and GetTexture look up names in it, and
    /// disposal unloads it and clears the handle.
    /// </summary>
    public sealed class CudaModule : IDisposable
    {
        private unsafe CUmod_st* m_module;

        public unsafe CudaModule(CUmod_st* cuModule)
        {
            m_module = cuModule;
        }

        private unsafe void UnloadOnDispose()
        {
            Module1.cuModuleUnload(m_module);
            m_module = null;
        }

        private unsafe void UnloadOnFinalize()
        {
            // Reaching finalization with a handle still loaded means Dispose was never called;
            // that is asserted except during process shutdown, and the module is unloaded anyway.
            Module1.Assert(m_module == null || Environment.HasShutdownStarted, "CudaModule has been finalized");
            Module1.cuModuleUnload(m_module);
            m_module = null;
        }

        /// <summary>
        /// name must be a null-terminated ASCII string; the result code goes back to the caller
        /// unchecked, unlike Cuda.ModuleGetFunction, which passes it to Module1.ThrowOnCudaError.
        /// </summary>
        internal unsafe cudaError_enum GetFunction(CUfunc_st** cudaFunction, sbyte* name)
        {
            return Module1.cuModuleGetFunction(cudaFunction, m_module, name);
        }

        internal unsafe cudaError_enum GetTexture(CUtexref_st** texref, sbyte* name)
        {
            return Module1.cuModuleGetTexRef(texref, m_module, name);
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnloadOnDispose();
            }
            else
            {
                UnloadOnFinalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Class representing a CUDA context for a given device.
    /// </summary>
    public sealed class CudaContext : ReferenceCountedBase, ICudaContext
    {
        private unsafe _CUcontextlock_st* m_contextLock;

        private string m_moduleBuildLog;

        /// <summary>
        /// Serializes SafeExecute, SetContext and Cleanup, so an action or a context switch can't
        /// overlap the destruction of m_cuContext.
        /// </summary>
        private readonly object m_disposeLock;

        /// <summary>
        /// Built on the first Nv12ToARGB call and disposed only in Cleanup.
        /// </summary>
        private NV12ToARGBDrvKernel m_nv12ToARGBDrvKernel;

        private readonly CudaModule m_module;

        /// <summary>
        /// Set to null once cuCtxDestroy_v2 has run in Cleanup.
        /// </summary>
        private unsafe CUctx_st* m_cuContext;

        private readonly CudaDevice m_cudaDevice;

        /// <summary>
        /// Creates a context on the device, with the lock that its video decoders share; the calling thread is left
        /// with the context it had.
        /// </summary>
        /// <param name="cudaDevice">The CUDA device.</param>
        public unsafe CudaContext(CudaDevice cudaDevice)
        {
            Guard.ArgumentNotNull(cudaDevice, "cudaDevice");
            NvidiaDriver.Load();
            m_disposeLock = new object();
            m_cudaDevice = cudaDevice;
            CUctx_st* context;
            Cuda.CtxCreate(&context, 0, cudaDevice.GetIdentifier());
            m_cuContext = context;
            CUctx_st* current;
            Module1.ThrowOnCudaError(Module1.cuCtxPopCurrent_v2(&current));
            _CUcontextlock_st* contextLock;
            Module1.ThrowOnCudaError(Module1.cuvidCtxLockCreate(&contextLock, context));
            m_contextLock = contextLock;
        }

        /// <summary>
        /// Takes action on this context.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>False if this object has been disposed.</returns>
        public bool SafeExecute(Action action)
        {
            // The action runs while m_disposeLock is held, so disposal waits for it to finish; an
            // exception from the action propagates, and the lock statement still releases the
            // lock.
            lock (m_disposeLock)
            {
                if (Disposed)
                {
                    return false;
                }
                action();
                return true;
            }
        }

        /// <summary>
        /// Sets the CUDA context to the caller thread.
        /// </summary>
        public unsafe void SetContext()
        {
            lock (m_disposeLock)
            {
                // Returns silently after disposal, so the caller can't tell whether the context
                // became current.
                if (Disposed)
                {
                    return;
                }
                // cuCtxSetCurrent replaces whatever context was current on the calling thread, and
                // its result goes to Module1.ThrowOnCudaError.
                Module1.ThrowOnCudaError(Module1.cuCtxSetCurrent(m_cuContext));
            }
        }

        /// <summary>
        /// Returns the CUCTX.
        /// </summary>
        /// <returns></returns>
        public unsafe CUctx_st* GetContextNative()
        {
            // No disposed check and no lock, so after Cleanup this returns null.
            return m_cuContext;
        }

        /// <summary>
        /// Returns the context as an opaque IntPtr.
        /// </summary>
        /// <returns></returns>
        public unsafe IntPtr GetOpaqueContext()
        {
            // Wraps the same pointer, so after Cleanup the result is IntPtr.Zero.
            return new IntPtr(m_cuContext);
        }

        /// <summary>
        /// Returns the CudaModule which is loaded with the PTX object code.
        /// </summary>
        /// <returns></returns>
        public CudaModule GetCudaModule()
        {
            return m_module;
        }

        /// <summary>
        /// Converts NV12 frames in CUDA memory to ARBG frames.
        /// </summary>
        /// <param name="ppDecodedFrame">[IN] Pointer to NV12 frame</param>
        /// <param name="nDecodedPitch">[IN] Number of bytes between rows in the NV12 frame</param>
        /// <param name="ppTextureData">[OUT] Pointer to where ARGB data should be placed</param>
        /// <param name="nTexturePitch">[IN] Number of bytes between rows in the ARGB frame</param>
        /// <param name="width">[IN] Width of frame</param>
        /// <param name="height">[IN] Height of frame</param>
        /// <param name="stream">[IN] CUDA stream object that the CUDA kernel should be executed on</param>
        public unsafe void Nv12ToARGB(ulong ppDecodedFrame, ulong nDecodedPitch, ulong ppTextureData, ulong nTexturePitch, int width, int height, CUstream_st* stream)
        {
            // One resolution describes both frames. For 1920x1080, the source is NV12 rows
            // nDecodedPitch bytes apart and the destination is ARGB rows nTexturePitch bytes
            // apart; at four bytes per ARGB pixel, a packed destination row needs at least 7680
            // bytes. Both pitches are narrowed from ulong to int.
            Resolution resolution = new Resolution(width, height);
            // The kernel is created once, with the first call's resolution, and reused by later
            // calls; each call still passes its own resolution in the descriptors.
            if (m_nv12ToARGBDrvKernel == null)
            {
                // refCount false means the kernel's reference neither calls AddRef on this context
                // nor Release when it is disposed; the kernel is disposed in Cleanup, together
                // with the context it points to.
                m_nv12ToARGBDrvKernel = new NV12ToARGBDrvKernel("", new LantedorNvidiaCudaContextReference(this, false), resolution);
            }
            IntPtr cudaStream = new IntPtr(stream);
            UIntPtr textureData = new UIntPtr(ppTextureData);
            OnGpuImageDescriptor destination = ImageDescriptor.OnGpu(textureData, VideoFrameFormat.ARGB, resolution, (int)nTexturePitch);
            UIntPtr decodedFrame = new UIntPtr(ppDecodedFrame);
            OnGpuImageDescriptor source = ImageDescriptor.OnGpu(decodedFrame, VideoFrameFormat.NV12, resolution, (int)nDecodedPitch);
            m_nv12ToARGBDrvKernel.Execute(source, destination, cudaStream);
        }

        /// <summary>
        /// Gets or sets the context lock if any.
        /// </summary>
        /// <value>The context lock.</value>
        public unsafe _CUcontextlock_st* ContextLock
        {
            // Stored and returned as given; CudaContext itself never reads it.
            get { return m_contextLock; }
            set { m_contextLock = value; }
        }

        /// <summary>
        /// Gets the log from the most recently compiled PTX module.
        /// </summary>
        /// <returns></returns>
        public string ModuleBuildLog
        {
            get { return m_moduleBuildLog; }
            set { m_moduleBuildLog = value; }
        }

        /// <summary>
        /// Does nothing once process shutdown has started, so no native calls are made during
        /// shutdown.
        /// </summary>
        protected sealed override unsafe void Cleanup(bool disposing)
        {
            if (!Environment.HasShutdownStarted)
            {
                lock (m_disposeLock)
                {
                    // The managed kernel and module are touched only on explicit disposal, because
                    // during finalization they may already have been finalized. They are released
                    // before cuCtxDestroy_v2 because unloading a module needs its context to still
                    // exist.
                    if (disposing)
                    {
                        NV12ToARGBDrvKernel kernel = m_nv12ToARGBDrvKernel;
                        if (kernel != null)
                        {
                            ((IDisposable)kernel).Dispose();
                        }
                        CudaModule module = m_module;
                        if (module != null)
                        {
                            module.Dispose();
                        }
                    }
                    // Runs on both paths, so a finalized CudaContext still destroys its native
                    // context; clearing m_cuContext right after makes GetContextNative and
                    // GetOpaqueContext report null.
                    Module1.ThrowOnCudaError(Module1.cuCtxDestroy_v2(m_cuContext));
                    m_cuContext = null;
                    if (disposing)
                    {
                        ClassLogger.TraceDebug("Disposed a Cuda Context");
                        return;
                    }
                    // Reaching here means the context was finalized without Dispose, which is
                    // logged as a warning.
                    ClassLogger.TraceWarning("Finalized a Cuda Context");
                }
            }
        }

        /// <summary>
        /// Looked up from GlobalLogManager on each access rather than cached.
        /// </summary>
        private ILogger ClassLogger
        {
            get
            {
                return GlobalLogManager.GetClassLogger(typeof(CudaContext));
            }
        }

        /// <summary>
        /// Gets the CUDA device info.
        /// </summary>
        /// <value>The CUDA device.</value>
        public CudaDevice CudaDevice
        {
            get { return m_cudaDevice; }
        }
    }

    /// <summary>
    /// This class is used to hold a context but it will go and check at every member access that the context is still valid.
    /// </summary>
    public sealed class LantedorNvidiaCudaContextReference : ILantedorNvidiaCudaContextReference
    {
        private readonly ICudaContext m_cudaContext;

        /// <summary>
        /// When false, the reference neither calls AddRef at construction nor Release at disposal.
        /// </summary>
        private readonly bool m_refCount;

        /// <summary>
        /// Set once by ReleaseContext, after which both properties throw ObjectDisposedException.
        /// It tracks this reference only, not whether the context itself has been disposed.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Lantedor.Nvidia.LantedorNvidiaCudaContextReference"/> class.
        /// This allows you to ask the reference not to do any reference counting on the CudaContext if needed.
        /// </summary>
        /// <param name="cudaContext">The cuda context.</param>
        /// <param name="refCount">if set to <c>true</c> [reference count].</param>
        public LantedorNvidiaCudaContextReference(ICudaContext cudaContext, bool refCount)
        {
            m_refCount = refCount;
            m_isDisposed = false;
            // Guard runs before AddRef, so a null cudaContext throws without any count being
            // taken.
            Guard.ArgumentNotNull(cudaContext, "cudaContext");
            m_cudaContext = cudaContext;
            if (refCount)
            {
                cudaContext.AddRef();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Lantedor.Nvidia.LantedorNvidiaCudaContextReference"/> class.
        /// </summary>
        /// <param name="cudaContext">The cuda context.</param>
        public LantedorNvidiaCudaContextReference(ICudaContext cudaContext)
        {
            m_refCount = true;
            m_isDisposed = false;
            Guard.ArgumentNotNull(cudaContext, "cudaContext");
            m_cudaContext = cudaContext;
            cudaContext.AddRef();
        }

        private void ReleaseContext()
        {
            // The flag makes release idempotent: a second Dispose doesn't call Release again, so
            // one reference gives back at most one count.
            if (!m_isDisposed)
            {
                m_isDisposed = true;
                if (m_refCount)
                {
                    m_cudaContext.Release();
                }
            }
        }

        private void CheckDisposed()
        {
            // Finalization only asserts that Dispose already ran (shutdown excepted) and never
            // calls Release.
            Module1.Assert(m_isDisposed || Environment.HasShutdownStarted, "LantedorNvidiaCudaContextReference was not disposed properly");
        }

        /// <summary>
        /// Gets the opaque CUDA context.
        /// </summary>
        /// <value>The CUDA context.</value>
        /// <exception cref="T:System.ObjectDisposedException"></exception>
        public IntPtr CudaContext
        {
            get
            {
                return m_isDisposed ? throw new ObjectDisposedException("LantedorNvidiaCudaContextReference") : m_cudaContext.GetOpaqueContext();
            }
        }

        /// <summary>
        /// Gets the nvidia cuda device id.
        /// </summary>
        /// <value>The nvidia cuda device id.</value>
        public int CudaDeviceId
        {
            get
            {
                if (m_isDisposed)
                {
                    throw new ObjectDisposedException("LantedorNvidiaCudaContextReference");
                }
                // Goes through the context's CudaDevice; this reference's own flag is the only
                // disposal check made.
                return m_cudaContext.CudaDevice.GetIdentifier();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseContext();
            }
            else
            {
                CheckDisposed();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Runs NVAPI and CUDA driver initialization, turning each native failure into an
    /// InvalidOperationException with a readable message.
    /// </summary>
    public static class NvidiaDriver
    {
        private static bool IsLoaded;

        private static object SyncRoot;

        static NvidiaDriver()
        {
            IsLoaded = false;
            SyncRoot = new object();
        }

        /// <summary>
        /// Initializes NVAPI and the CUDA driver once for the process.
        /// </summary>
        public static void Load()
        {
            lock (SyncRoot)
            {
                if (!IsLoaded)
                {
                    InitializeNvidiaApi();
                    InitCuda();
                    IsLoaded = true;
                }
            }
        }

        private static void InitializeNvidiaApi()
        {
            _NvAPI_Status result = Module1.NvAPI_Initialize();
            // A missing NVAPI library gets its own message; any other status, success included,
            // goes to Module1.ThrowOnNvApiFailure.
            if (result == _NvAPI_Status.NVAPI_LIBRARY_NOT_FOUND)
            {
                throw new InvalidOperationException("Could not find NvApi library");
            }
            Module1.ThrowOnNvApiFailure(result);
        }

        private static void InitCuda()
        {
            try
            {
                // cuInit requires a flags value of 0. Each listed code gets its own message, and
                // any other non-zero code n is reported as "error code is n" followed by the text
                // from Module1.GetCudaErrorString.
                cudaError_enum error = Module1.cuInit(0);
                switch (error)
                {
                    case cudaError_enum.CUDA_ERROR_INVALID_DEVICE:
                        throw new InvalidOperationException("There is no available CUDA device");
                    case cudaError_enum.CUDA_ERROR_NO_DEVICE:
                        throw new InvalidOperationException("There is no available CUDA 2.0+ device");
                    case cudaError_enum.CUDA_ERROR_INVALID_VALUE:
                        throw new InvalidOperationException("cuInit() returned CUDA_ERROR_INVALID_VALUE");
                    default:
                        if (error != cudaError_enum.CUDA_SUCCESS)
                        {
                            throw new InvalidOperationException("An unknown error occurred while trying to initialize CUDA (error code is " + (int)error + " " + Module1.GetCudaErrorString(error) + ")");
                        }
                        break;
                }
            }
            catch (FileLoadException)
            {
                throw new InvalidOperationException("Could not load CUDA dll, perhaps no NVIDIA card or invalid driver");
            }
            catch (FileNotFoundException)
            {
                throw new InvalidOperationException("Could not load CUDA dll, perhaps no NVIDIA card or invalid driver");
            }
        }
    }

    /// <summary>
    /// Thin static wrappers over CUDA. Driver API calls (cu...) and runtime API calls (cuda...) pass their result
    /// to the matching Module1.ThrowOnCudaError, so D3D9GetDeviceNoExceptions is the
    /// only one that returns a status.
    /// </summary>
    internal class Cuda
    {
        public static unsafe void CtxDestroy(CUctx_st* ctx)
        {
            Module1.ThrowOnCudaError(Module1.cuCtxDestroy_v2(ctx));
        }

        public static void Init()
        {
            Module1.ThrowOnCudaError(Module1.cuInit(0));
        }

        public static unsafe cudaError D3D9GetDeviceNoExceptions(int* device, sbyte* pszAdapterName)
        {
            // Returns the raw runtime result instead of passing it to Module1.ThrowOnCudaError, so the caller
            // decides what a failure means.
            return Module1.cudaD3D9GetDevice(device, pszAdapterName);
        }

        public static unsafe void D3D9GetDevice(int* device, sbyte* pszAdapterName)
        {
            Module1.ThrowOnCudaError(Module1.cudaD3D9GetDevice(device, pszAdapterName));
        }

        public static unsafe void DeviceComputeCapability(int* major, int* minor, int dev)
        {
            // Makes two attribute queries; a compute capability 7.5 device yields major 7 and
            // minor 5.
            Module1.ThrowOnCudaError(Module1.cuDeviceGetAttribute(major, CUdevice_attribute_enum.CU_DEVICE_ATTRIBUTE_COMPUTE_CAPABILITY_MAJOR, dev));
            Module1.ThrowOnCudaError(Module1.cuDeviceGetAttribute(minor, CUdevice_attribute_enum.CU_DEVICE_ATTRIBUTE_COMPUTE_CAPABILITY_MINOR, dev));
        }

        public static unsafe void CtxCreate(CUctx_st** pctx, uint flags, int dev)
        {
            Module1.ThrowOnCudaError(Module1.cuCtxCreate_v2(pctx, flags, dev));
        }

        public static unsafe void D3D9SetDirect3DDevice(IDirect3DDevice9* pD3D9Device, int device)
        {
            Module1.ThrowOnCudaError(Module1.cudaD3D9SetDirect3DDevice(pD3D9Device, device));
        }

        public static unsafe void CtxSetCurrent(CUctx_st* ctx)
        {
            Module1.ThrowOnCudaError(Module1.cuCtxSetCurrent(ctx));
        }

        public static unsafe void ModuleGetGlobal(ulong* dptr, ulong* bytes, CUmod_st* hmod, sbyte* name)
        {
            Module1.ThrowOnCudaError(Module1.cuModuleGetGlobal_v2(dptr, bytes, hmod, name));
        }

        public static unsafe void MemcpyHtoD(ulong dstDevice, void* srcHost, ulong ByteCount)
        {
            Module1.ThrowOnCudaError(Module1.cuMemcpyHtoD_v2(dstDevice, srcHost, ByteCount));
        }

        public static unsafe void LaunchKernel(CUfunc_st* f, uint gridDimX, uint gridDimY, uint gridDimZ, uint blockDimX, uint blockDimY, uint blockDimZ, uint sharedMemBytes, CUstream_st* hStream, void** kernelParams, void** extra)
        {
            // kernelParams points to an array of pointers, one per kernel argument. The launch is
            // asynchronous on hStream, so errors from the kernel itself may only surface at a
            // later synchronizing call.
            Module1.ThrowOnCudaError(Module1.cuLaunchKernel(f, gridDimX, gridDimY, gridDimZ, blockDimX, blockDimY, blockDimZ, sharedMemBytes, hStream, kernelParams, extra));
        }

        public static unsafe void ModuleLoadDataEx(CUmod_st** module, void* image, uint numOptions, CUjit_option_enum* options, void** optionValues)
        {
            Module1.ThrowOnCudaError(Module1.cuModuleLoadDataEx(module, image, numOptions, options, optionValues));
        }

        public static unsafe void ModuleLoad(CUmod_st** module, sbyte* fname)
        {
            Module1.ThrowOnCudaError(Module1.cuModuleLoad(module, fname));
        }

        public static unsafe void ModuleUnload(CUmod_st* hmod)
        {
            Module1.ThrowOnCudaError(Module1.cuModuleUnload(hmod));
        }

        public static unsafe void ModuleGetFunction(CUfunc_st** hfunc, CUmod_st* hmod, sbyte* name)
        {
            Module1.ThrowOnCudaError(Module1.cuModuleGetFunction(hfunc, hmod, name));
        }

        public static unsafe void ModuleGetTexRef(CUtexref_st** pTexRef, CUmod_st* hmod, sbyte* name)
        {
            Module1.ThrowOnCudaError(Module1.cuModuleGetTexRef(pTexRef, hmod, name));
        }

        public static unsafe void GraphicsD3D9RegisterResource(cudaGraphicsResource** resource, IDirect3DResource9* pD3DResource, uint flags)
        {
            Module1.ThrowOnCudaError(Module1.cudaGraphicsD3D9RegisterResource(resource, pD3DResource, flags));
        }

        public static unsafe void GraphicsResourceSetMapFlags(cudaGraphicsResource* resource, uint flags)
        {
            Module1.ThrowOnCudaError(Module1.cudaGraphicsResourceSetMapFlags(resource, flags));
        }

        public static unsafe void MallocPitch(void** devPtr, ulong* pitch, ulong width, ulong height)
        {
            // pitch receives the row stride chosen by the runtime, which is at least width bytes
            // and may be rounded up; row r starts at devPtr + r * pitch.
            Module1.ThrowOnCudaError(Module1.cudaMallocPitch(devPtr, pitch, width, height));
        }

        public static unsafe void Free(void* devPtr)
        {
            Module1.ThrowOnCudaError(Module1.cudaFree(devPtr));
        }

        public static unsafe void GraphicsUnregisterResource(cudaGraphicsResource* resource)
        {
            Module1.ThrowOnCudaError(Module1.cudaGraphicsUnregisterResource(resource));
        }

        public static unsafe void GraphicsMapResources(int count, cudaGraphicsResource** resources, CUstream_st* stream)
        {
            // GraphicsSubResourceGetMappedArray is valid only between GraphicsMapResources and
            // GraphicsUnmapResources on the same registered resources.
            Module1.ThrowOnCudaError(Module1.cudaGraphicsMapResources(count, resources, stream));
        }

        public static unsafe void GraphicsSubResourceGetMappedArray(cudaArray** array, cudaGraphicsResource* resource, uint arrayIndex, uint mipLevel)
        {
            Module1.ThrowOnCudaError(Module1.cudaGraphicsSubResourceGetMappedArray(array, resource, arrayIndex, mipLevel));
        }

        public static unsafe void GraphicsUnmapResources(int count, cudaGraphicsResource** resources, CUstream_st* stream)
        {
            Module1.ThrowOnCudaError(Module1.cudaGraphicsUnmapResources(count, resources, stream));
        }

        public static unsafe void Memcpy2DToArray(cudaArray* dst, ulong wOffset, ulong hOffset, void* src, ulong spitch, ulong width, ulong height, cudaMemcpyKind kind)
        {
            // width is in bytes, not elements, and must not exceed spitch.
            Module1.ThrowOnCudaError(Module1.cudaMemcpy2DToArray(dst, wOffset, hOffset, src, spitch, width, height, kind));
        }

        public static unsafe void MemcpyDtoH(void* dstHost, ulong srcDevice, ulong ByteCount)
        {
            Module1.ThrowOnCudaError(Module1.cuMemcpyDtoH_v2(dstHost, srcDevice, ByteCount));
        }

        public static unsafe void DeviceGetName(sbyte* name, int len, int dev)
        {
            Module1.ThrowOnCudaError(Module1.cuDeviceGetName(name, len, dev));
        }

        public static unsafe void DeviceTotalMem(ulong* bytes, int dev)
        {
            Module1.ThrowOnCudaError(Module1.cuDeviceTotalMem_v2(bytes, dev));
        }

        public static unsafe void DeviceGetAttribute(int* pi, CUdevice_attribute_enum attrib, int dev)
        {
            Module1.ThrowOnCudaError(Module1.cuDeviceGetAttribute(pi, attrib, dev));
        }

        public static unsafe void DeviceGetCount(int* count)
        {
            Module1.ThrowOnCudaError(Module1.cuDeviceGetCount(count));
        }

        public static unsafe void DeviceGet(int* device, int ordinal)
        {
            Module1.ThrowOnCudaError(Module1.cuDeviceGet(device, ordinal));
        }

        public static unsafe void GetDeviceProperties(cudaDeviceProp* prop, int device)
        {
            Module1.ThrowOnCudaError(Module1.cudaGetDeviceProperties(prop, device));
        }

        /// <summary>
        /// Synchronizes the current context of the calling CPU thread
        /// </summary>
        public static void CtxSynchronize()
        {
            Module1.ThrowOnCudaError(Module1.cuCtxSynchronize());
        }
    }
}

namespace std
{
    /// <summary>
    /// Fixed 16-byte layout for the native exception pointer; Copy and Destroy forward to the
    /// runtime's exception-pointer helpers.
    /// </summary>
    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct exception_ptr
    {
        private long m_data;

        [SpecialName]
        public static unsafe void Copy(exception_ptr* destination, exception_ptr* source)
        {
            // A null destination skips the copy rather than failing.
            if (destination != null)
            {
                Module1.__ExceptionPtrCopy(destination, source);
            }
        }

        [SpecialName]
        public static unsafe void Destroy(exception_ptr* target)
        {
            Module1.__ExceptionPtrDestroy(target);
        }
    }
}
