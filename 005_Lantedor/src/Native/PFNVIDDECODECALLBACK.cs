// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): the parser's decode callback.
public unsafe delegate int PFNVIDDECODECALLBACK(void* userData, _CUVIDPICPARAMS* picParams);
