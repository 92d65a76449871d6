/*
 * Describes a set of stream sources through five lists: encoder, usage, origin and media-type
 * GUIDs, plus origin types. An empty list places no restriction on that dimension. Intersect
 * merges two filters list by list and keeps a non-empty list whenever the other side is empty.
 * Equality ignores order and compares lists by count and membership. The hash code is built from
 * order-independent XOR sums so that it stays consistent with that equality.
 */
namespace Lantedor.StreamManagement.Playback
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.VideoSurveillance.Common.Enumerations;

    #endregion

    [Serializable]
    public class StreamSourceFilter
    {
        #region Instance Properties

        /// <summary>
        /// The properties are get-only, but the lists themselves stay mutable and may be shared
        /// with the lists passed to the constructor.
        /// </summary>
        public List<Guid> EncodersId { get; }

        public List<Guid> UsagesId { get; }

        public List<Guid> OriginsId { get; }

        public List<Guid> MediaTypesId { get; }

        public List<OriginType> OriginTypes { get; }

        #endregion

        #region Public

        /// <summary>
        /// True only when each of the four GUID lists holds exactly one entry; OriginTypes is not
        /// considered.
        /// </summary>
        public bool SingleSourceDefined()
        {
            return EncodersId.Count == 1 && UsagesId.Count == 1 && OriginsId.Count == 1 && MediaTypesId.Count == 1;
        }

        /// <summary>
        /// Total number of entries across all five lists, so an empty filter returns 0.
        /// </summary>
        public int GetNumberCriterias()
        {
            return EncodersId.Count + UsagesId.Count + OriginsId.Count + MediaTypesId.Count + OriginTypes.Count;
        }

        #endregion

        #region Object Members

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // A non-filter object becomes null here, and the typed overload returns false for it.
            var objec = obj as StreamSourceFilter;
            return Equals(objec);
        }

        public bool Equals(StreamSourceFilter p)
        {
            if (p == null)
            {
                return false;
            }

            // Each GUID list is compared via AreListsEqual. OriginTypes needs an equal count and
            // no member missing from the other list. Order is ignored in both checks.
            return AreListsEqual(EncodersId, p.EncodersId)
                && AreListsEqual(UsagesId, p.UsagesId)
                && AreListsEqual(OriginsId, p.OriginsId)
                && AreListsEqual(MediaTypesId, p.MediaTypesId)
                && OriginTypes.Count == p.OriginTypes.Count && !OriginTypes.Except(p.OriginTypes).Any();
        }

        public override int GetHashCode()
        {
            // Each GUID list hash starts at 1 and XORs its members. An all-empty filter gives
            // 23*(23*(23*(23*1+1)+1)+1)+0 = 292560. A GUID that appears twice in one list cancels
            // itself out of that list's hash.
            return 23 * (23 * (23 * (23 * GetGuidListHashCode(EncodersId) + GetGuidListHashCode(UsagesId)) + GetGuidListHashCode(OriginsId)) + GetGuidListHashCode(MediaTypesId))
                   + OriginTypes.Sum(x => (int)x);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Encoders:{0}, Usages:{1}, Origins:{2}, MediaTypes:{3}, OriginTypes:{4}", EncodersId.Count, UsagesId.Count,
                          OriginsId.Count, MediaTypesId.Count, OriginTypes.Count);
            if (EncodersId.Count > 0)
            {
                sb.AppendLine("Encoder Guids:");
                EncodersId.ForEach(x => sb.AppendLine($" - {x}"));
            }

            if (UsagesId.Count > 0)
            {
                sb.AppendLine("Usage Guids:");
                // Usage and media-type GUIDs are printed through StreamingType.FriendlyName, while
                // encoder and origin GUIDs are printed raw.
                UsagesId.ForEach(x => sb.AppendLine($" - {StreamingType.FriendlyName(x)}"));
            }

            if (OriginsId.Count > 0)
            {
                sb.AppendLine("Origin Guids:");
                OriginsId.ForEach(x => sb.AppendLine($" - {x}"));
            }

            if (MediaTypesId.Count > 0)
            {
                sb.AppendLine("MediaType Guids:");
                MediaTypesId.ForEach(x => sb.AppendLine($" - {StreamingType.FriendlyName(x)}"));
            }

            if (OriginTypes.Count > 0)
            {
                sb.AppendLine("OriginType ids:");
                OriginTypes.ForEach(x => sb.AppendLine($" - {Enum.GetName(typeof(OriginType), x)}"));
            }

            return sb.ToString();
        }
        #endregion
        #region Constructors

        /// <summary>
        /// The main constructor turns every null into a new empty list, so all five lists start
        /// empty.
        /// </summary>
        public StreamSourceFilter()
            : this(new List<Guid>(), null, null, null)
        {
        }

        /// <summary>
        /// Non-null lists are stored by reference, not copied, so later changes the caller makes to
        /// them show up in this filter.
        /// </summary>
        public StreamSourceFilter(List<Guid> encoders = null, List<Guid> usages = null, List<Guid> origins = null, List<Guid> mediaTypes = null, List<OriginType> originTypes = null)
        {
            EncodersId = encoders ?? new List<Guid>();
            UsagesId = usages ?? new List<Guid>();
            OriginsId = origins ?? new List<Guid>();
            MediaTypesId = mediaTypes ?? new List<Guid>();
            OriginTypes = originTypes ?? new List<OriginType>();
        }

        /// <summary>
        /// Guid.Empty or OriginType.Undefined yields an empty list, meaning no restriction for that
        /// dimension.
        /// </summary>
        public StreamSourceFilter(Guid encoder, Guid usage, Guid origin, Guid mediaType, OriginType originType = OriginType.Undefined)
        {
            EncodersId = (encoder == Guid.Empty) ? new List<Guid>() : new List<Guid> { encoder };
            UsagesId = (usage == Guid.Empty) ? new List<Guid>() : new List<Guid> { usage };
            OriginsId = (origin == Guid.Empty) ? new List<Guid>() : new List<Guid> { origin };
            MediaTypesId = (mediaType == Guid.Empty) ? new List<Guid>() : new List<Guid> { mediaType };
            OriginTypes = (originType == OriginType.Undefined) ? new List<OriginType>() : new List<OriginType> { originType };
        }

        /// <summary>
        /// Copies each list, so the new filter does not share lists with the source.
        /// </summary>
        public StreamSourceFilter(StreamSourceFilter copy)
        {
            Guard.ArgumentNotNull(copy, "StreamSourceFilter (copy)");

            EncodersId = new List<Guid>(copy.EncodersId);
            UsagesId = new List<Guid>(copy.UsagesId);
            OriginsId = new List<Guid>(copy.OriginsId);
            MediaTypesId = new List<Guid>(copy.MediaTypesId);
            OriginTypes = new List<OriginType>(copy.OriginTypes);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// If either argument is null, the other is returned as the same instance; if both are
        /// null, the result is null.
        /// </summary>
        public static StreamSourceFilter Intersect(StreamSourceFilter first, StreamSourceFilter second)
        {
            if (first == null || second == null)
            {
                return first ?? second;
            }

            var encoders = IntersectListWithDefault(first.EncodersId, second.EncodersId);
            var usages = IntersectListWithDefault(first.UsagesId, second.UsagesId);
            var origins = IntersectListWithDefault(first.OriginsId, second.OriginsId);
            var mediaTypes = IntersectListWithDefault(first.MediaTypesId, second.MediaTypesId);
            var originTypes = IntersectListWithDefault(first.OriginTypes, second.OriginTypes);

            return new StreamSourceFilter(encoders, usages, origins, mediaTypes, originTypes);
        }

        #endregion

        #region Private

        /// <summary>
        /// An empty list means unconstrained, so the other list is returned itself, not copied. For
        /// example, [a,b] and [b,c] give [b]. Disjoint non-empty lists such as [a] and [c] fall
        /// back to default(T).ObjectToList() rather than an empty list, which the checks above
        /// would read as no restriction.
        /// </summary>
        private static List<T> IntersectListWithDefault<T>(List<T> first, List<T> second)
        {
            if (!first.Any())
            {
                return second;
            }

            if (!second.Any())
            {
                return first;
            }

            var result = first.Intersect(second).ToList();
            return result.Any() ? result : default(T).ObjectToList();
        }

        private static int GetGuidListHashCode(List<Guid> list)
        {
            var accum = 1;
            // XOR makes the result independent of list order, so lists holding the same GUIDs in
            // different orders hash alike.
            list.ForEach(x => accum ^= x.GetFairHashCode());
            return accum;
        }

        private static bool AreListsEqual(List<Guid> list1, List<Guid> list2)
        {
            // Two empty lists are equal. Otherwise the counts must match and every member of list1
            // must be found in list2 under FairGuidComparer.
            return list1.Count == list2.Count && (list1.Count == 0 || !list1.Except(list2, FairGuidComparer.Default).Any());
        }

        #endregion
    }
}
