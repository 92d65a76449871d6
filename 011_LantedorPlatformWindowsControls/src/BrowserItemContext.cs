using System;

namespace Lantedor.Platform.Windows.Controls {
    /// <summary>
    /// Context of a browser item: the entity being browsed and, optionally,
    /// the partition in which it appears. This lets BrowserItems share the
    /// same entity while being told apart by the context they appear in.
    /// </summary>
    public class BrowserItemContext : IEquatable < BrowserItemContext > {
        /// <value>Our entity being browsed.</value>
        public Guid EntityGuid {
            get; private set;
        }

        /// <value>The partition that this effects.</value>
        public Guid SpecificPartition {
            get; private set;
        }

        /// <summary>Creates a new instance of BrowserItemContext without a specific partition.</summary>
        public BrowserItemContext(Guid entityGuid) : this(entityGuid, Guid.Empty) {
        }

        /// <summary>
        /// Creates a new instance of BrowserItemContext.
        /// </summary>
        /// <param name="entityGuid">The guid of the owning entity.</param>
        /// <param name="specificPartition">The spcific partition that this is for (optional).</param>
        public BrowserItemContext(Guid entityGuid, Guid specificPartition) {
            EntityGuid = entityGuid;
            SpecificPartition = specificPartition;
        }

        /// <summary>
        /// Determines whether the other context refers to the same entity and partition.
        /// </summary>
        /// <param name="other">The other context object</param>
        /// <returns>true if both contexts are the same</returns>
        public bool Equals(BrowserItemContext other) {
            //Get the simple checks out of the way
            if (other == null) return false;

            if (other.EntityGuid != EntityGuid) return false;

            return other.SpecificPartition == SpecificPartition;
        }

        /// <summary>
        /// Determines whether the given object is a context with the same entity and partition.
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>true if both contexts are the same</returns>
        public override bool Equals(object obj) {
            return Equals(obj as BrowserItemContext);
        }

        /// <summary>
        /// Gets a hash code based on the entity and partition.
        /// </summary>
        /// <returns>The hash code</returns>
        public override int GetHashCode() {
            return unchecked((EntityGuid.GetHashCode() * 397) ^ SpecificPartition.GetHashCode());
        }
    }
}
