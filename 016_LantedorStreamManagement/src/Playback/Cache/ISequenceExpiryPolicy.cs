/*
 * Exposes a sequence lifetime and raises SourceChanged events to subscribers.
 */
using System;

namespace Lantedor.StreamManagement.Playback.Cache
{
    public interface ISequenceExpiryPolicy
    {
        event EventHandler<SourceChangedEventArgs> SourceChanged;

        TimeSpan SequenceLifeTime { get; }


    }
}
