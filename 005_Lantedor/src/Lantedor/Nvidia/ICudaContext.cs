/*
 * Lets frames share one device context: NativeCudaFrame calls AddRef after allocating, and
 * NativeCudaFrameNv12 renders through Nv12ToARGB on its stream, passing device addresses as ulong.
 */
using System;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// A reference-counted CUDA context of one device.
    /// </summary>
    public interface ICudaContext
    {
        CudaDevice CudaDevice { get; }

        void AddRef();

        void Release();

        bool SafeExecute(Action action);

        void SetContext();

        unsafe CUctx_st* GetContextNative();

        IntPtr GetOpaqueContext();

        CudaModule GetCudaModule();

        unsafe void Nv12ToARGB(ulong ppDecodedFrame, ulong nDecodedPitch, ulong ppTextureData, ulong nTexturePitch, int width, int height, CUstream_st* stream);
    }
}
