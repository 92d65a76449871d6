// Stand-in for the framework's image catalogue keys (the framework assembly is not here): LargeImage, members as the code names them; ImageProvider resolves them.

namespace Lantedor.Sentinel.Common.Enumerations.Images
{
    public enum LargeImage
    {
        CustomIconSnapshotEntity,
        Edit,
        Folder_24x24,
        Info,
        LprHits,
        MlpiInventoryReport,
        PrivateTask,
        PublicTask,
        Reports,
        SA_LoginRecorder,
        TaskFolder,
        TileLayout,
        ic_lpr_reads_32x32
    }
}
