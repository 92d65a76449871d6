/*
 * Placeholder child, shared as RemoteItem.DummyChild, marking an item expandable but unloaded; its
 * countdown of 1 makes it report IsLoading.
 */
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
	/// <summary>
	/// Dummy item
	/// </summary>
	public sealed class RemoteDummy : RemoteFolder
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteDummy"/> class.
		/// </summary>
		public RemoteDummy()
			: base(null, null, false)
		{
			Name = TLanguage.GetString(632);
			LoadingCountdown = 1;
		}
	}
}
