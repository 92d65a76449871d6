/*
 * The helpers of Module1 that the built files call, as Module1.cs (left out of the build: C++ runtime and STL glue)
 * holds them, and the ones whose names the decompiler lost (the CUDA driver error text, the NVAPI status check, the
 * C string conversion).
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Five EncodingType values map to a CUDA codec, for example H265 to cudaVideoCodec_HEVC; any
    /// other value leaves the switch and throws NotSupportedException carrying the codec's name.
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

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeParserHandle(ParserHandle* self)
    {
        // The 8 bytes of the ParserHandle hold the IntPtr form of a GCHandle made by
        // InitParserHandle; freeing it lets the CuvidParser be collected, and the slot is zeroed
        // afterwards, so each handle must be freed once after one InitParserHandle.
        IntPtr value = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)value;
        handle.Free();
        *(long*)self = 0L;
    }

    internal unsafe static string GetCudaErrorString(cudaError errorId)
    {
        return CToDotNetString(cudaGetErrorString(errorId));
    }

    internal static void ThrowOnCudaError(cudaError_enum error)
    {
        // Success returns without throwing; out of memory becomes OutOfGpuMemoryException, which
        // callers can catch apart from other failures, and every other code becomes
        // InvalidOperationException with the driver's text.
        if (error != cudaError_enum.CUDA_SUCCESS)
        {
            if (error == cudaError_enum.CUDA_ERROR_OUT_OF_MEMORY)
            {
                throw new Lantedor.Nvidia.OutOfGpuMemoryException(GetCudaErrorString(cudaError_enum.CUDA_ERROR_OUT_OF_MEMORY));
            }
            throw new InvalidOperationException(GetCudaErrorString(error));
        }
    }

    /// <summary>
    /// Same rules as the driver API overload, for runtime API codes, where
    /// cudaErrorMemoryAllocation is the out-of-memory case.
    /// </summary>
    internal static void ThrowOnCudaError(cudaError error)
    {
        if (error != cudaError.cudaSuccess)
        {
            if (error == cudaError.cudaErrorMemoryAllocation)
            {
                throw new Lantedor.Nvidia.OutOfGpuMemoryException(GetCudaErrorString(cudaError.cudaErrorMemoryAllocation));
            }
            throw new InvalidOperationException(GetCudaErrorString(error));
        }
    }

    /// <summary>
    /// The caller's message is the outer exception and the driver's own text the inner one; for out
    /// of memory only the caller's message is kept.
    /// </summary>
    internal static void ThrowOnFailure(cudaError_enum errorId, string errorMessage)
    {
        if (errorId != cudaError_enum.CUDA_SUCCESS)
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
        if (error != cudaError.cudaSuccess)
        {
            if (error == cudaError.cudaErrorMemoryAllocation)
            {
                throw new Lantedor.Nvidia.OutOfGpuMemoryException(errorMessage);
            }
            throw new InvalidOperationException(errorMessage, new InvalidOperationException(GetCudaErrorString(error)));
        }
    }

    internal static void Assert([MarshalAs(UnmanagedType.U1)] bool condition, string message)
    {
    }

    /// <summary>
    /// The native parser passes back the userData it was given, which is a ParserHandle; the
    /// CuvidParser behind it handles the header, and its return value goes back to the parser
    /// unchanged.
    /// </summary>
    internal unsafe static int OnSequenceCallback(void* userData, CUVIDEOFORMAT* videoFormat)
    {
        return GetParser((ParserHandle*)userData).__sequenceCallbackHandler.Invoke(videoFormat);
    }

    internal unsafe static int OnDecodePictureCallback(void* userData, _CUVIDPICPARAMS* picParams)
    {
        return GetParser((ParserHandle*)userData).__decodePictureCallbackHandler.Invoke(picParams);
    }

    internal unsafe static int OnDisplayPictureCallback(void* userData, _CUVIDPARSERDISPINFO* parserDispInfo)
    {
        return GetParser((ParserHandle*)userData).__displayPictureCallbackHandler.Invoke(parserDispInfo);
    }

    [SecuritySafeCritical]
    internal unsafe static Lantedor.Nvidia.CuvidParser GetParser(ParserHandle* self)
    {
        // Reads the same 8-byte slot that InitParserHandle wrote; the handle must still be
        // allocated when a callback arrives.
        IntPtr value = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)value;
        return (Lantedor.Nvidia.CuvidParser)handle.Target;
    }

    internal unsafe static ParserHandle* InitParserHandle(ParserHandle* self, Lantedor.Nvidia.CuvidParser parser)
    {
        // A normal GCHandle keeps the parser alive and reachable from native code until
        // FreeParserHandle; self is returned so it can be passed as the parser's userData.
        IntPtr value = (IntPtr)GCHandle.Alloc(parser);
        *(long*)self = (long)value.ToPointer();
        return self;
    }

    internal unsafe static string GetCudaErrorString(cudaError_enum errorId)
    {
        sbyte* text;
        // When cuGetErrorString itself fails, the text is built from the numeric code, so a code
        // of 7 gives "Unknown CUDA error 7".
        if (cuGetErrorString(errorId, &text) != cudaError_enum.CUDA_SUCCESS)
        {
            return "Unknown CUDA error " + (int)errorId;
        }
        return CToDotNetString(text);
    }

    /// <summary>
    /// Any status but NVAPI_OK throws, with the NVAPI description of the status.
    /// </summary>
    internal unsafe static void ThrowOnNvApiFailure(_NvAPI_Status status)
    {
        if (status != _NvAPI_Status.NVAPI_OK)
        {
            // The 64-byte stack buffer takes NVAPI's zero-terminated description and lives only
            // for this call, so it is copied into a managed string before the throw.
            sbyte* description = stackalloc sbyte[64];
            NvAPI_GetErrorMessage(status, description);
            throw new InvalidOperationException(CToDotNetString(description));
        }
    }

    internal unsafe static string CToDotNetString(sbyte* text)
    {
        // A null pointer gives null rather than throwing; otherwise the characters up to the first
        // zero byte are copied.
        return text == null ? null : new string(text);
    }
}
