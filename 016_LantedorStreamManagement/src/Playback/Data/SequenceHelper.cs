using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Video.IO;

namespace Lantedor.StreamManagement.Playback.Data
{
    public static class SequenceHelper
    {
        #region Overlap elimination

        /// <summary>
        /// Returns a list of sequences where intersecting sequences are merged
        /// and cases where sequences would have intersected – but do not
        /// because they belong to different predicates - the intersection
        /// is chopped from the sequence with a lesser significance.
        /// Significance is given by the predicate group, the bigger index
        /// the greater significance. When no predicate is given,
        /// the order of the provided sequence determines the significance.
        /// </summary>
        /// <param name="sequences">The sequences.</param>
        /// <param name="predicates">The predicates.</param>
        /// <returns>a list of sequences where intersecting sequences are merged
        /// and cases where sequences would have intersected – but do not
        /// because they belong to different predicates - the intersection
        /// is chopped from the sequence with a lesser significance.</returns>
        public static IEnumerable<Sequence> EliminateOverlaps(this IEnumerable<Sequence> sequences,
            IList<Func<Sequence, bool>> predicates)
        {
            List<IList<Sequence>> partitionedSequences = new List<IList<Sequence>>();
            IEnumerable<Sequence> unpartitionedSequences = sequences.ToList();
            foreach (var p in predicates)
            {
                var partition = unpartitionedSequences.ToLookup(p);
                partitionedSequences.Add(partition[true].ToList());
                unpartitionedSequences = partition[false];
            }
            partitionedSequences.Add(unpartitionedSequences.ToList());

            List<DateTimeRange> ranges = new List<DateTimeRange>();
            List<DateTimeRange> newRanges = new List<DateTimeRange>();

            IEnumerable<Sequence> result = new List<Sequence>();

            foreach (IList<Sequence> currSequence in partitionedSequences.Where(x => x.Any()))
            {
                Guid sguid = currSequence.First().SourceGuid;
                SequenceSourceType sourceType = currSequence.First().SequenceSourceType;
                bool enc = currSequence.First().Encrypted;
                Source source = currSequence.First().UniqueSource;
                Guid archiverId = currSequence.First().ArchiverGuid;
                newRanges = ranges.Complement(currSequence.Select(x => new DateTimeRange(x.StartTime, x.EndTime)).ToList());
                result = result.Concat(newRanges.Select(x => new Sequence
                {
                    SourceGuid = sguid,
                    SequenceSourceType = sourceType,
                    StartTime = x.StartTime,
                    EndTime = x.EndTime,
                    Encrypted = enc,
                    UniqueSource = source,
                    ArchiverGuid = archiverId
                }));
                ranges.AddRange(newRanges);
            }
            return result;
        }

        #endregion Overlap elimination

        #region IEnumerable<Sequence>

        /// <summary>
        /// Returns a list of sequences where overlapping sequences are merged.
        /// </summary>
        /// <param name="sequences">The sequence.</param>
        /// <param name="predicate">The predicate.</param>
        /// <returns>a list of sequences where overlapping sequences are merged.</returns>
        public static IEnumerable<Sequence> Accumulate(this IEnumerable<Sequence> sequences,
            Func<Sequence, Sequence, bool> predicate)
        {
            List<Sequence> result = new List<Sequence>();
            Sequence currentSequence = null;

            foreach (Sequence s in sequences.OrderBy(x => x.StartTime).ToList())
            {
                if (currentSequence == null)
                {
                    currentSequence = new Sequence(s);
                    continue;
                }

                if (predicate(currentSequence, s))
                    currentSequence.EndTime = Max(currentSequence.EndTime, s.EndTime);
                else
                {
                    result.Add(currentSequence);
                    currentSequence = new Sequence(s);
                }
            }
            if (currentSequence != null)
                result.Add(currentSequence);

            return result;
        }

        /// <summary>
        /// Accumulates the specified sequences join all sequences
        /// with the same encryption.
        /// </summary>
        /// <param name="sequences">The sequences.</param>
        /// <returns>An enumeration of sequences concatenated with the same encryption</returns>
        public static IEnumerable<Sequence> AccumulateByEncryption(this IEnumerable<Sequence> sequences)
        {
            IEnumerable<Sequence> noOverlaps = sequences.EliminateOverlaps(new List<Func<Sequence, bool>>
            {
                x => x.Encrypted
            });
            return noOverlaps.Accumulate((x, y) => x.Encrypted == y.Encrypted);
        }

        /// <summary>
        /// Accumulates the specified sequences and join all sequences
        /// with the same encryption and source type.
        /// </summary>
        /// <param name="sequences">The sequences.</param>
        /// <returns>An enumeration of sequences concatenated with the same encryption and source type.</returns>
        public static IEnumerable<Sequence> AccumulateByEncryptionAndSourceType(this IEnumerable<Sequence> sequences)
        {
            IEnumerable<Sequence> noOverlaps = sequences.EliminateOverlaps(new List<Func<Sequence, bool>>
                {
                    x => x.Encrypted && x.SequenceSourceType == SequenceSourceType.Archiver,
                    x => x.Encrypted && x.SequenceSourceType == SequenceSourceType.Unit,
                    x => !x.Encrypted && x.SequenceSourceType == SequenceSourceType.Archiver,
                    x => !x.Encrypted && x.SequenceSourceType == SequenceSourceType.Unit
                });
            return noOverlaps.Accumulate((x, y) => x.Encrypted == y.Encrypted && x.SequenceSourceType == y.SequenceSourceType);
        }

        public static IEnumerable<Sequence> MergeByEncryption(this IEnumerable<Sequence> sequences)
        {
            return sequences.EliminateOverlaps(new List<Func<Sequence, bool>>
            {
                x => x.Encrypted
            });
        }

        /// <summary>
        /// Fills the first sequence with range from second sequence.
        /// </summary>
        /// <param name="firstSequence">The first sequence.</param>
        /// <param name="secondSequence">The second sequence.</param>
        /// <returns>The first sequence with its gaps filled from the second sequence.</returns>
        public static IList<Sequence> Fill(this IList<Sequence> firstSequence, IList<Sequence> secondSequence)
        {
            Guard.ArgumentNotNull(firstSequence, "firstSequence");
            Guard.ArgumentNotNull(secondSequence, "secondSequence");
            if (firstSequence.Count == 0)
                return secondSequence.ToList();
            if (secondSequence.Count == 0)
                return firstSequence.ToList();

            List<Sequence> sequenceToMerge = (secondSequence as List<Sequence>) ?? new List<Sequence>(secondSequence);
            return FillInternal(firstSequence, sequenceToMerge).ToList();
        }

        /// <summary>
        /// Fills all specified sequences.
        /// </summary>
        /// <param name="sequenceList">The sequence list.</param>
        /// <returns>The filled sequences.</returns>
        public static IList<Sequence> FillAll(params IList<Sequence>[] sequenceList)
        {
            return sequenceList.Aggregate(Fill).ToList();
        }

        #endregion IEnumerable<Sequence>

        #region Private methods

        private static IEnumerable<Sequence> FindSequences(List<Sequence> inputSequence, Sequence sequenceToFind)
        {
            int index = inputSequence.BinarySearch(sequenceToFind);
            if (index >= 0)
            {
                foreach (Sequence sequence in GetEquivalentSequence(inputSequence, index, sequenceToFind))
                {
                    yield return sequence;
                }
                yield break;
            }
            index = ~index;
            if (index > 0) // not a perfect match, but we need to check equivalence from previous sequence
                --index;
            if (inputSequence[index].StartTime >= sequenceToFind.EndTime)
                yield break;

            foreach (Sequence sequence in GetEquivalentSequence(inputSequence, index, sequenceToFind))
            {
                yield return sequence;
            }
        }

        private static IEnumerable<Sequence> GetEquivalentSequence(IList<Sequence> inputSequence, int index, IDateTimeRange sequenceToFind)
        {
            do
            {
                Sequence foundSequence = inputSequence[index];
                if (foundSequence.StartTime >= sequenceToFind.StartTime && foundSequence.EndTime <= sequenceToFind.EndTime)
                {
                    yield return foundSequence; //perfect match, return all sequences
                }
                else
                {
                    DateTime end = Min(foundSequence.EndTime, sequenceToFind.EndTime);
                    DateTime start = Max(foundSequence.StartTime, sequenceToFind.StartTime);
                    if (end > start) //not an empty sequence, return the section that is within sequenceToFind
                    {
                        yield return new Sequence
                        {
                            DatabaseId = foundSequence.DatabaseId,
                            EndTime = end,
                            SourceGuid = foundSequence.SourceGuid,
                            StartTime = start,
                            SequenceSourceType = foundSequence.SequenceSourceType,
                            Encrypted = foundSequence.Encrypted,
                            UniqueSource = foundSequence.UniqueSource,
                            ArchiverGuid = foundSequence.ArchiverGuid
                        };
                    }
                }
                ++index;
            } while (index < inputSequence.Count && inputSequence[index].StartTime < sequenceToFind.EndTime);
        }

        private static DateTime Max(DateTime dateTime1, DateTime dateTime2)
        {
            return dateTime1 > dateTime2 ? dateTime1 : dateTime2;
        }

        private static IEnumerable<Sequence> FillInternal(IEnumerable<Sequence> firstSequence, List<Sequence> secondSequence)
        {
            DateTime startTime = firstSequence.First().StartTime; //firstSequence always contains at least 1 element (it's checked by the caller)
            DateTime sequenceToMergeStartTime = secondSequence.First().StartTime; //secondSequence always contains at least 1 element (it's checked by the caller)
            DateTime lastInputSequenceEndTime = firstSequence.Last().EndTime;
            DateTime lastSequenceTomergeEndTime = secondSequence.Last().EndTime;

            DateTime currentTime = Min(startTime, sequenceToMergeStartTime);

            foreach (Sequence sequence in firstSequence)
            {
                if (sequence.StartTime > currentTime)
                {
                    Sequence filling = new Sequence {StartTime = currentTime, EndTime = sequence.StartTime};
                    foreach (Sequence foundSequence in FindSequences(secondSequence, filling))
                        yield return foundSequence;
                }

                yield return sequence;

                currentTime = sequence.EndTime;
            }

            if (lastInputSequenceEndTime < lastSequenceTomergeEndTime)
            {
                Sequence fillEnd = new Sequence {StartTime = lastInputSequenceEndTime, EndTime = lastSequenceTomergeEndTime};
                foreach (Sequence foundSequence in FindSequences(secondSequence, fillEnd))
                    yield return foundSequence;
            }
        }

        private static DateTime Min(DateTime dateTime1, DateTime dateTime2)
        {
            return dateTime1 < dateTime2 ? dateTime1 : dateTime2;
        }

        #endregion Private methods

        /// <summary>
        /// Gets the sequences from G64 events as a lazy evaluated IEnumerable.
        /// </summary>
        /// <param name="events">The events.</param>
        /// <returns>A lazy evaluation of the derived sequences from the G64 events.</returns>
        public static IEnumerable<Sequence> GetSequences(this IEnumerable<IG64Event> events)
        {
            Sequence seq = null;

            foreach (IG64Event e in events.OrderBy(x => x.Timestamp).Where(x => x.Type == ArchiverEventType.MotionWithG64 || x.Type == ArchiverEventType.EncryptedMotionWithG64))
            {
                if (seq == null)
                {
                    //if first value isn't a start value then it must be a sequence which was ongoing since the beginning of the file.
                    if (e.Value == 0)
                    {
                        yield return new Sequence
                        {
                            EndTime = e.Timestamp,
                            Encrypted = e.Type == ArchiverEventType.EncryptedMotionWithG64
                        };
                    }
                    else
                    {
                        seq = new Sequence
                        {
                            StartTime = e.Timestamp,
                            Encrypted = e.Type == ArchiverEventType.EncryptedMotionWithG64
                        };
                    }
                }
                else
                {
                    if (e.Value == 1)
                    {
                        //we already have started a sequence, so a start of sequence shouldn't be possible.
                        yield return seq;
                        seq = new Sequence
                        {
                            StartTime = e.Timestamp,
                            Encrypted = e.Type == ArchiverEventType.EncryptedMotionWithG64
                        };
                    }
                    else
                    {
                        // Value is zero (End of sequence)
                        // stop the sequence
                        seq.EndTime = e.Timestamp;
                        yield return seq;
                        seq = null;
                    }
                }
            }

            //we are out of events and we didn't close the last sequence. This sequence is ongoing
            //add an event so that the event is not lost.
            if (seq != null)
                yield return seq;
        }

        public static IList<Sequence> RemoveOverlapingRange(this IList<Sequence> first, IList<Sequence> second)
        {
            if (!first.Any() || !second.Any())
                return first;

            List<Sequence> returnValue = new List<Sequence>();
            using (var f = first.GetEnumerator())
            using (var s = second.GetEnumerator())
            {
                var current = f.MoveNext() ? new Sequence(f.Current) : null;
                bool secondHasMore = s.MoveNext();
                while (current != null && secondHasMore)
                {
                    if (current.EndTime <= s.Current.StartTime)
                    {
                        returnValue.Add(current);
                        current = f.MoveNext() ? new Sequence(f.Current) : null;
                    }
                    else if (current.StartTime <= s.Current.StartTime)
                    {
                        // tiny bit of the CURRENT that is not in the next sequence
                        if (current.StartTime < s.Current.StartTime)
                        {
                            var added = new Sequence(current);
                            added.EndTime = s.Current.StartTime;
                            returnValue.Add(added);
                        }
                        if (current.EndTime > s.Current.EndTime)
                        {
                            current.StartTime = s.Current.EndTime;
                            secondHasMore = s.MoveNext();
                        }
                        else
                        {
                            current = f.MoveNext() ? new Sequence(f.Current) : null;
                        }
                    }
                    else if (current.EndTime > s.Current.EndTime)
                    {
                        if (current.StartTime < s.Current.EndTime)
                            current.StartTime = s.Current.EndTime;
                        secondHasMore = s.MoveNext();
                    }
                    else
                    {
                        current = f.MoveNext() ? new Sequence(f.Current) : null;
                    }
                }
                if (current != null)
                {
                    returnValue.Add(current);
                    while (f.MoveNext())
                        returnValue.Add(new Sequence(f.Current));
                }
            }

            return returnValue;
        }
    }
}
