/*
 * Exposes the candidate tile server base addresses, the current one, and an event raised when the
 * server changes.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Maps.Interfaces
{
    public interface ITilesMapServerProvider
    {
        List<string> BaseUris { get; }

        string BaseUri { get; }

        event EventHandler MapServerChanged;
    }
}
