/*
 * Declares an internal class with no members or behavior.
 */
namespace Lantedor.StreamManagement.Playback.Cache
{
    internal class SequenceSourceIdentifier
    {
    }
}
