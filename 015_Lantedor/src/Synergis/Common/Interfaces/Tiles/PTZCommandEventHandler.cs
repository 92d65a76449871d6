/*
 * Declares the handler delegate type for tile PTZ command events.
 */
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
	public delegate void PTZCommandEventHandler(System.Object sender, PTZCommandEventArgs e);
}
