using System;
using System.Collections.Generic;
using System.Text;
using Lantedor.Net.Streaming;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Managers
{
    /// <summary>
    /// Represents an anchor point for the archiver source switch.  May be either at the beginning of an archiver switch or at
    /// the end of the switch.  In the playback engine, this is not the site server, its the archiver relative to the current playback cursor.
    /// 
    /// Before the <see cref="AnchorTime"/> the <see cref="PlaybackSourceBeforeTime"/> is in use, downstream from the <see cref="AnchorTime"/>
    /// the <see cref="PlaybackSourceAfterTime"/> is in use for playback sequences.
    /// </summary>
    internal class PlaybackSourceSwitch<TLocation> where TLocation : class
    {
        /// <summary>
        /// Time anchor for context in playback.
        /// </summary>
        public DateTime AnchorTime { get; private set; }

        /// <summary>
        /// Time of the next sequence in the results set.
        /// </summary>
        public DateTime NextSequenceTime { get; private set; }

        /// <summary>
        /// Archiver used for all sequences AFTER the timestamp <see cref="AnchorTime"/>
        /// </summary>
        public PlaybackSource<TLocation> PlaybackSourceAfterTime { get; private set; }

        /// <summary>
        /// Archiver used for all sequences UP TO the AND INCLUDING the timestamp <see cref="AnchorTime"/>
        /// </summary>
        public PlaybackSource<TLocation> PlaybackSourceBeforeTime { get; private set; }

        /// <summary>
        /// Time of the previous sequence (relative to AnchorPoint time).
        /// </summary>
        public DateTime PreviousSequenceTime { get; private set; }

        public PlaybackSourceSwitch(PlaybackSource<TLocation> playbackSourceAfter, 
                                    PlaybackSource<TLocation> playbackSourceBefore, 
                                    DateTime anchor, 
                                    DateTime nextSequenceTime, 
                                    DateTime previousSequenceTime)
        {
            PlaybackSourceAfterTime = playbackSourceAfter;
            PlaybackSourceBeforeTime = playbackSourceBefore;
            AnchorTime = anchor;
            NextSequenceTime = nextSequenceTime;
            PreviousSequenceTime = previousSequenceTime;
        }

        /// <summary>
        /// Parse a results set and determine the exact points where archiver switches should occur.
        /// </summary>
        /// <remarks>
        /// As we go through the results set, if we detect a switch from one archiver to another, we create an anchor point.
        /// All the anchors are stored in the returned linked list.
        /// 
        /// On either side of the anchor point, a sequence source is used.  For example, on one side of the switch node may be Archiver X and on the
        /// other side it may be archiver Y.
        /// </remarks>
        public static LinkedList<PlaybackSourceSwitch<TLocation>> BuildList(SortedDictionary<Sequence, PlaybackSource<TLocation>> resultsSet)
        {
            //The results set must be in ascending order (with the oldest being processed first) for this to work properly.
            //The fact that the oriignal sequences are ordered properly if we are using .NetTcpBinding is dependent on the sorting done
            //in the PlaybackManager when the PlaybackServices are constructed.  See constructor for details.
            PlaybackSource<TLocation> currentlyProcessedUri = null;
            DateTime endOfLastEntryTime = DateTime.MinValue;
            var trackingList = new LinkedList<PlaybackSourceSwitch<TLocation>>();

            foreach (var record in resultsSet)
            {
                //Base case.  Mark the initial archive location in use.
                if (currentlyProcessedUri == null)
                {
                    currentlyProcessedUri = record.Value;
                    endOfLastEntryTime = record.Key.EndTime;
                    continue;
                }

                //Current archive source still used
                var urisMatch = record.Value.Equals(currentlyProcessedUri);
                if (urisMatch)
                {
                    endOfLastEntryTime = record.Key.EndTime;
                    continue;
                }

                //Switch detected.
                var nextSequenceTime = record.Key.StartTime > endOfLastEntryTime ? record.Key.StartTime : endOfLastEntryTime.AddMilliseconds(1);

                var entering = new PlaybackSource<TLocation>(record.Value);
                var leaving = new PlaybackSource<TLocation>(currentlyProcessedUri);
                var switchNode = new PlaybackSourceSwitch<TLocation>(entering, leaving, endOfLastEntryTime, nextSequenceTime, endOfLastEntryTime);
                
                currentlyProcessedUri = record.Value;
                endOfLastEntryTime = record.Key.EndTime;
                trackingList.AddLast(switchNode);
            }
            return trackingList;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is PlaybackSourceSwitch<TLocation>)
            {
                var check = (PlaybackSourceSwitch<TLocation>)obj;
                if (AnchorTime == check.AnchorTime
                    && object.Equals(PlaybackSourceAfterTime, check.PlaybackSourceAfterTime)
                    && object.Equals(PlaybackSourceBeforeTime, check.PlaybackSourceBeforeTime)
                    && NextSequenceTime == check.NextSequenceTime
                    && PreviousSequenceTime == check.PreviousSequenceTime)
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("PreviousSequenceTime: {0}\r\n", PreviousSequenceTime.ToLogTime(true));
	        sb.AppendFormat("NextSequenceTime: {0}\r\n, ", NextSequenceTime.ToLogTime(true));
            


            try
            {
	            var before = FusionStreamUriBuilder.Create(PlaybackSourceBeforeTime.Location.ToString()).Build();
	            sb.AppendFormat("\r\nPlaybackSourceBeforeTime: {0}", before.StreamOwner);

	            var after = FusionStreamUriBuilder.Create(PlaybackSourceAfterTime.Location.ToString()).Build();
	            sb.AppendFormat("\r\nPlaybackSourceAfterTime: {0}, ", after.StreamOwner);
            }
            catch (Exception)
            {
                sb.AppendFormat("\r\nPlaybackSourceBeforeTime: {0}", PlaybackSourceBeforeTime.Location);
                sb.AppendFormat("\r\nPlaybackSourceAfterTime: {0}, ", PlaybackSourceAfterTime.Location);
            }

            return sb.ToString();
        }
    }
}
