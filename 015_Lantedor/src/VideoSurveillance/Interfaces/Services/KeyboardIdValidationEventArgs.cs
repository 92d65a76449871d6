/*
 * Asks for an id to be checked against the given entity type. The outcome travels back in IsValid,
 * a settable field that is serialized with the id and type.
 */
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Runtime.Serialization;

    using Lantedor.Serialization;
    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>
    /// KeyboardIdValidationEventArgs
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class KeyboardIdValidationEventArgs : EventArgs
    {
        [DataMember]
        public uint Id { get; set; }

        [DataMember]
        public bool IsValid { get; set; }

        [DataMember]
        public EntityType TypeOfIdToCheck { get; set; }

        public KeyboardIdValidationEventArgs(uint id, EntityType entityType)
        {
            this.Id = id;
            this.TypeOfIdToCheck = entityType;
            // Starts false, so the id counts as invalid unless something sets IsValid to true.
            this.IsValid = false;
        }
    }
}
