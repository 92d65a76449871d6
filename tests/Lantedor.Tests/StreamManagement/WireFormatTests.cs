/*
 * Checks that stream-management messages and documents survive being written to their wire or XML
 * form and read back. RTCP application-defined messages are rebuilt from an ApplicationDefined
 * that carries the sent name, subtype and data. PTZ commands and coordinates go through their own
 * text form and TryParse. Encryption grants go through XmlSerializer, and multicast assignations
 * through their ToXml and FromXml pair. The Granting helper builds grants from values alone, so
 * two calls with the same frame count compare equal, and both the round-trip and the inequality
 * tests rely on that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Net.Streaming.Rtcp;
using Lantedor.StreamManagement;
using Lantedor.StreamManagement.MulticastManagement;
using Lantedor.StreamManagement.Playback.Rtcp;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Video.IO.Metadata;
using Lantedor.VideoSurveillance.Common;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class WireFormatTests
    {
        /// <summary>
        /// A fixed UTC instant, so every helper call produces the same timestamps and DateTimeKind;
        /// the value-equality assertions after a round trip depend on this.
        /// </summary>
        private static readonly DateTime s_start = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void UnitPlaybackUnavailable_CarriesItsRangesAsNtpTimes()
        {
            var ranges = new List<DateTimeRange> { new DateTimeRange(s_start, s_start.AddMinutes(5)), new DateTimeRange(s_start.AddHours(1), s_start.AddHours(2)) };
            var sent = new RtcpUnitPlaybackUnavailableMessage(ranges);

            // Only the name, subtype and data of the sent message are copied, as when a packet
            // arrives; the SSRC of 12 is set on the packet itself and must come back unchanged.
            var received = new RtcpUnitPlaybackUnavailableMessage(new ApplicationDefined { Name = sent.Name, SubType = sent.SubType, SSRC = 12, Data = sent.Data });

            // Two ranges give 32 bytes, which is 16 bytes per range.
            Assert.Equal(32, sent.Data.Length);
            Assert.Equal(ranges, received.UnavailableRanges);
            Assert.Equal(12u, received.SSRC);
        }

        [Fact]
        public void ApplicationMessages_RoundTrip()
        {
            var deviceId = Guid.NewGuid();
            var lost = new RtcpLostMastershipMessage(deviceId);
            var state = new RtcpPlaybackStateMessage(ArchiverPlaybackState.SearchingFiles);

            // Each constructor that takes a message reads back what the sending constructor wrote
            // into it.
            Assert.Equal(deviceId, new RtcpLostMastershipMessage(lost).DeviceId);
            Assert.Equal(ArchiverPlaybackState.SearchingFiles, new RtcpPlaybackStateMessage(state).State);
            // BlockCameraUpdate carries no payload, so its subtype is all that can be checked
            // after the rebuild.
            Assert.Equal((byte)RtcpApplicationDefined.SubType.BlockCameraUpdate, new RtcpBlockCameraUpdateMessage(new RtcpBlockCameraUpdateMessage()).SubType);
        }

        [Fact]
        public void ApplicationMessages_RefuseOtherNamesAndSubtypes()
        {
            var state = new RtcpPlaybackStateMessage(ArchiverPlaybackState.QueryDatabase);

            // A playback-state message has another subtype, and the next line keeps the right
            // subtype but uses a foreign name; both are refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new RtcpLostMastershipMessage(state));
            Assert.Throws<ArgumentException>(() => new RtcpPlaybackStateMessage(new ApplicationDefined { Name = "ABCD", SubType = state.SubType }));
            // The name GNTC with subtype 4 passes the check, but with no data the constructor
            // doesn't throw and DeviceId stays Guid.Empty.
            Assert.Equal(Guid.Empty, new RtcpLostMastershipMessage(new ApplicationDefined { Name = "GNTC", SubType = 4 }).DeviceId);
        }

        [Fact]
        public void PtzCommand_RoundTrip()
        {
            var command = new PtzCommand(PtzCommandType.Zoom, 3, -2, "fast", Guid.NewGuid()) { UserGuid = Guid.NewGuid(), UserAppGuid = Guid.NewGuid() };

            // ToString writes the text that TryParse reads, and the command read back equals the
            // one sent.
            Assert.True(PtzCommand.TryParse(command.ToString(), out PtzCommand read));
            Assert.Equal(command, read);
            // TryParse reports false, without throwing, for each of three inputs: an unknown type,
            // text in Arg1 and an unclosed tag.
            Assert.False(PtzCommand.TryParse("<PtzCommand Type='Fly' />", out _));
            Assert.False(PtzCommand.TryParse("<PtzCommand Type='Zoom' Arg1='fast' />", out _));
            Assert.False(PtzCommand.TryParse("<PtzCommand Type='Zoom'", out _));
            Assert.False(command.Equals((PtzCommand)null));
            // A command built with no arguments can't be written, and ToString throws
            // InvalidOperationException instead of producing text.
            Assert.Throws<InvalidOperationException>(() => new PtzCommand().ToString());
        }

        [Fact]
        public void PtzCoordinates_RoundTrip_AndBadXmlIsRefused()
        {
            var coordinates = new PtzCoordinates(PtzCoordinatesType.Relative, 0.5, -0.25, 2, Guid.NewGuid(), Guid.NewGuid(), "<p/>", Guid.NewGuid());

            // The string form from Serialize parses, and so does the byte form from ToByteArray
            // when read from offset 0 over its full length.
            Assert.True(PtzCoordinates.TryParse(coordinates.Serialize(), out PtzCoordinates read));
            Assert.Equal(coordinates, read);
            Assert.True(PtzCoordinates.TryParse(coordinates.ToByteArray(), 0, coordinates.ToByteArray().Length, out _));
            // Text that isn't XML gives false rather than an exception.
            Assert.False(PtzCoordinates.TryParse("not xml", out _));
        }

        [Fact]
        public void EncryptedStreamGranting_XmlRoundTrip_KeepsEveryFrame()
        {
            EncryptedStreamGranting granting = Granting(3);

            EncryptedStreamGranting read = Deserialize(Serialize(granting));

            // Three frames go in and three frames come out, all in the single key sequence.
            Assert.Equal(3, read.EncryptionKeySequences.Single().SerializableEncryptionKeyFrames.Count);
            Assert.Equal(granting, read);
        }

        [Fact]
        public void EncryptedStreamGranting_WithFewerFramesOrSequences_IsNotEqual()
        {
            // Equality is checked in both directions, so the shorter grant fails to match the
            // longer one on either side of Equals.
            Assert.NotEqual(Granting(3), Granting(2));
            Assert.NotEqual(Granting(2), Granting(3));

            EncryptedStreamGranting twoSequences = Granting(2);
            // Adding a second sequence to a two-frame grant must also break equality with an
            // otherwise identical grant.
            twoSequences.EncryptionKeySequences.Add(Granting(1).EncryptionKeySequences[0]);
            Assert.NotEqual(Granting(2), twoSequences);
        }

        [Fact]
        public void EncryptionKeyFrame_XmlRoundTrip_KeepsTheTimestampOfAFrameWithoutKeys_AndSkipsWhitespace()
        {
            var empty = new SerializableEncryptionKeyFrame(new EncryptionKeyFrame { Timestamp = s_start });
            // A frame with a timestamp but no keys still carries its timestamp through the round
            // trip.
            Assert.Equal(s_start, RoundTrip(empty, XmlReader.Create).EncryptionKeyFrame.Timestamp);

            SerializableEncryptionKeyFrame frame = Granting(1).EncryptionKeySequences[0].SerializableEncryptionKeyFrames[0];
            // XmlSerializer writes indented text to a StringWriter, and XmlReader.Create with
            // default settings keeps whitespace nodes, so reading back must step over the
            // whitespace between elements.
            Assert.Equal(frame, RoundTrip(frame, XmlReader.Create));
        }

        [Fact]
        public void MulticastAssignations_XmlRoundTrip()
        {
            var assignation = new MulticastAssignation(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), new IPEndPoint(IPAddress.Parse("239.1.2.3"), 47806));

            // ToXml takes a sequence and FromXml returns one, so the single assignation is wrapped
            // on the way in and unwrapped on the way out.
            MulticastAssignation read = MulticastAssignation.FromXml(MulticastAssignation.ToXml(new[] { assignation })).Single();

            Assert.Equal(assignation.SourceId, read.SourceId);
            Assert.Equal(assignation.MulticastEndPoint, read.MulticastEndPoint);
            // Null input gives an empty sequence, while an assignation element without its values
            // throws FormatException.
            Assert.Empty(MulticastAssignation.FromXml(null));
            Assert.Throws<FormatException>(() => MulticastAssignation.FromXml("<MulticastAssignations><MulticastAssignation /></MulticastAssignations>"));
        }

        private static EncryptedStreamGranting Granting(int frames)
        {
            var keyFrames = new List<SerializableEncryptionKeyFrame>();
            // Frame i is stamped i seconds after s_start and holds one key whose guid starts with
            // i + 1 and whose data begins with i. For example, frame 0 has s_start, guid field 1
            // and data {0, 1, 2}. Frames therefore differ from each other but repeat across calls.
            for (int i = 0; i < frames; i++)
            {
                var frame = new EncryptionKeyFrame { Timestamp = s_start.AddSeconds(i) };
                frame.AddKey(new EncryptionKeyData(new Guid(i + 1, 0, 0, new byte[8]), new byte[] { (byte)i, 1, 2 }));
                keyFrames.Add(new SerializableEncryptionKeyFrame(frame));
            }
            var source = new UniqueSource { EncoderGuid = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0001") };
            // A single sequence spanning the first minute holds all the frames.
            return new EncryptedStreamGranting(source, "35", new Version(1, 0), new List<EncryptionKeySequence> { new EncryptionKeySequence(s_start, s_start.AddMinutes(1), keyFrames) });
        }

        private static string Serialize(EncryptedStreamGranting granting)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(EncryptedStreamGranting)).Serialize(writer, granting);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The reader factory decides how the serialized text is read back, so a caller chooses the
        /// XmlReader the frame must cope with.
        /// </summary>
        private static SerializableEncryptionKeyFrame RoundTrip(SerializableEncryptionKeyFrame frame, Func<TextReader, XmlReader> createReader)
        {
            var serializer = new XmlSerializer(typeof(SerializableEncryptionKeyFrame));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, frame);
                return (SerializableEncryptionKeyFrame)serializer.Deserialize(createReader(new StringReader(writer.ToString())));
            }
        }

        private static EncryptedStreamGranting Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (EncryptedStreamGranting)new XmlSerializer(typeof(EncryptedStreamGranting)).Deserialize(reader);
            }
        }
    }
}
