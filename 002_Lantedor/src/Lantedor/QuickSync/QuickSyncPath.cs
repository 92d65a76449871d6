namespace Lantedor.QuickSync
{
    /// <summary>
    /// The graphics interface the Media SDK runs over.
    /// </summary>
    public enum QuickSyncPath
    {
        D3D9 = 0,
        DXGI1_1 = 1,
    }
}
