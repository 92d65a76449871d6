/*
 * Event data holding a list of the available playback sources, copied from the given sequence at
 * construction.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Playback.Cache
{
	public class AvailablePlaybackSourceChangeEventArgs : EventArgs
	{
		public List<IPlaybackSource> AvailableSources { get; private set; }

		public AvailablePlaybackSourceChangeEventArgs(IEnumerable<IPlaybackSource> availableSources)
		{
            AvailableSources = new List<IPlaybackSource>();
            // AddRange reads the input now, so later changes to that input don't reach this list.
            AvailableSources.AddRange(availableSources);
		}
	}
}
