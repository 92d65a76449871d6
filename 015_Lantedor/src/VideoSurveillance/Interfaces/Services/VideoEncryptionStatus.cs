/*
 * Lists the outcomes of media encryption and decryption. Each value carries an
 * EnumerationAttribute resource id, and IVideoService.GetErrorString turns a status into an error
 * string for the user.
 */
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Specify a <see cref="VideoEncryption"/> status.
    /// </summary>
    public enum VideoEncryptionStatus
    {
        /// <summary>
        /// Success is zero, so a status field that has never been assigned reads as Success.
        /// </summary>
        [EnumerationAttribute(ResourceId = 2655)]
        Success        = 0,
        [EnumerationAttribute(ResourceId = 7312)]
        InvalidSourcefile     = 1,
        [EnumerationAttribute(ResourceId = 7313)]
        InvalidTargetfile     = 2,
        [EnumerationAttribute(ResourceId = 7314)]
        Readerror        = 3,
        [EnumerationAttribute(ResourceId = 7315)]
        Writeerror       = 4,
        [EnumerationAttribute(ResourceId = 7311)]
        Filenotencrypted  = 5,
        [EnumerationAttribute(ResourceId = 1602)]
        Operationcanceled = 6,
        [EnumerationAttribute(ResourceId = 1307)]
        OtherError      = 7,
        [EnumerationAttribute(ResourceId = 7309)]
        EncryptionStarted = 8,
        [EnumerationAttribute(ResourceId = 7310)]
        DecryptionStarted = 9,
        /// <summary>
        /// Every member has an explicit number, so adding a member does not shift the values of the
        /// existing ones.
        /// </summary>
        [EnumerationAttribute(ResourceId = 708)]
        Unknown = 10,
        [EnumerationAttribute(ResourceId = 7387)]
        InvalidPassword = 11
    }
}
