// Stand-in for the framework's image catalogue keys (the framework assembly is not here): MediumImage, members as the code names them; ImageProvider resolves them.

namespace Lantedor.Sentinel.Common.Enumerations.Images
{
    public enum MediumImage
    {
        FolderUp,
        PLAY_BACKWARD,
        PLAY_FORWARD,
        PLAY_FROM_BEGINNING,
        PLAY_SLOW,
        Play
    }
}
