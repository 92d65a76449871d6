using System;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Represents a playback source
    /// </summary>
    public interface IPlaybackSource : IEquatable<IPlaybackSource>
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        Guid Id { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is preferred source.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is preferred source; otherwise, <c>false</c>.
        /// </value>
        bool IsPreferredSource { get; }

        /// <summary>
        /// Determines whether the playback source is on the same server as the specified playback source.
        /// This function is a heuristics evaluator: it should be used to take decisions that have no impact
        /// on correctness of algorithms. It can be thought of as an optimisation function.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// 	<c>true</c> if it is; otherwise, <c>false</c>.
        /// </returns>
        bool OnSameServer(IPlaybackSource other);
    }
}
