// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): the parser's display callback.
public unsafe delegate int PFNVIDDISPLAYCALLBACK(void* userData, _CUVIDPARSERDISPINFO* parserDispInfo);
