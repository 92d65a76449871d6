/*
 * Declares the handler delegate for playback sequence list received events.
 */
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
	public delegate void PlaybackSequenceListReceivedEventHandler(object sender, PlaybackSequenceListEventArgs e);
}
