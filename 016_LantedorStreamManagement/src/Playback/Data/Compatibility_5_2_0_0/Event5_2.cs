/*
 * Older form of an archive event, serialized by data contract with its type stored as the enum
 * itself rather than as an integer. Besides the event fields, its full constructor also stores an
 * archiver id, a source id and a database id. Its static list holds the event types as integers.
 */
using System;
using System.Runtime.Serialization;
using Lantedor.Video.IO;

namespace Lantedor.StreamManagement.Playback.Data.Compatibility_5_2_0_0
{
    [DataContract]
    public class Event5_2 : ArchiverPersistenceData<Event5_2>, IG64Event
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for serializers; it leaves every field at its default.
        /// </summary>
        public Event5_2() { }

        /// <summary>
        /// The parameter order differs from Event's constructor: timestamp comes before type, so
        /// arguments cannot be moved between the two unchanged.
        /// </summary>
        public Event5_2(DateTime timestamp, ArchiverEventType type, int value, string note, string xmlData,
            Guid archiverGuid, Guid sourceGuid, int databaseId)
        {
            // All eight arguments are copied straight to properties with no checks, so a null note
            // or null XML data stays null.
            Timestamp = timestamp;
            Type = type;
            Value = value;
            Note = note;
            XmlData = xmlData;
            ArchiverGuid = archiverGuid;
            SourceGuid = sourceGuid;
            DatabaseId = databaseId;
        }

        #endregion

        #region IG64Event interface implementation

        [DataMember]
        public string Note
        {
            get;
            set;
        }

        [DataMember]
        public DateTime Timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized as the enum directly, unlike Event, which writes TypeInt.
        /// </summary>
        [DataMember]
        public ArchiverEventType Type
        {
            get;
            set;
        }

        [DataMember]
        public int Value
        {
            get;
            set;
        }

        [DataMember]
        public string XmlData
        {
            get;
            set;
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            // Timestamp uses the default DateTime formatting of the current culture, unlike
            // Event's log time format.
            return Timestamp + ": " + Type + " (Val=" + Value + " Note=" + Note + ")";
        }

        #endregion

        /// <summary>
        /// Each entry is an enum value cast to int, so lookups must compare against integers, such
        /// as (int)type.
        /// </summary>
        public static readonly int[] SupportedEventTypes = new[]
                                                                      {
                                                                          (int)ArchiverEventType.PortListeningStarted,
                                                                          (int)ArchiverEventType.PortListeningStopped,
                                                                          (int)ArchiverEventType.SelfStarted,
                                                                          (int)ArchiverEventType.LostConnection,
                                                                          (int)ArchiverEventType.SourceAdded,
                                                                          (int)ArchiverEventType.VideoLossDetected,
                                                                          (int)ArchiverEventType.MotionDetected,
                                                                          (int)ArchiverEventType.RecordingStarted,
                                                                          (int)ArchiverEventType.RecordingEnded,
                                                                          (int)ArchiverEventType.FileError,
                                                                          (int)ArchiverEventType.StreamerConnected,
                                                                          (int)ArchiverEventType.StreamerConnectedUDP,
                                                                          (int)ArchiverEventType.StreamerDisconnected,
                                                                          (int)ArchiverEventType.ClientConnected,
                                                                          (int)ArchiverEventType.ClientDisconnected,
                                                                          (int)ArchiverEventType.TextData,
                                                                          (int)ArchiverEventType.DataIndex,
                                                                          (int)ArchiverEventType.Software,
                                                                          (int)ArchiverEventType.UnitReset,
                                                                          (int)ArchiverEventType.BadFile,
                                                                      };
    }
}
