// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): the parser's sequence callback.
public unsafe delegate int PFNVIDSEQUENCECALLBACK(void* userData, CUVIDEOFORMAT* videoFormat);
