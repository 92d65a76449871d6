/// <summary>
/// Leaving the scope pops the context that the constructor pushed on the calling thread.
/// </summary>
public sealed partial class CudaContextSelect
{
    private unsafe void Dispose(bool disposing)
    {
        if (disposing && m_pCtx != null)
        {
            CUctx_st* popped;
            Module1.cuCtxPopCurrent_v2(&popped);
            m_pCtx = null;
        }
    }
}
