using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.StreamManagement;
using Lantedor.Video.IO.Metadata;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class EncryptionTests
    {
        private static readonly DateTime s_time = new DateTime(2024, 3, 1, 10, 0, 0);

        [Fact]
        public void KeyFrame_WithoutKeys_KeepsItsTimestamp()
        {
            var frame = new SerializableEncryptionKeyFrame(new EncryptionKeyFrame { Timestamp = s_time });

            Assert.Equal(s_time, RoundTrip(frame, false).EncryptionKeyFrame.Timestamp);
        }

        [Fact]
        public void KeyFrame_ReadsThroughAReaderThatKeepsWhitespace()
        {
            var frame = new EncryptionKeyFrame { Timestamp = s_time };
            frame.AddKey(new EncryptionKeyData(Guid.NewGuid(), new byte[] { 1, 2 }));

            Assert.Equal(new SerializableEncryptionKeyFrame(frame), RoundTrip(new SerializableEncryptionKeyFrame(frame), true));
        }

        private static SerializableEncryptionKeyFrame RoundTrip(SerializableEncryptionKeyFrame frame, bool keepWhitespace)
        {
            var serializer = new XmlSerializer(typeof(SerializableEncryptionKeyFrame));
            var writer = new StringWriter();
            serializer.Serialize(writer, frame);
            var xml = new StringReader(writer.ToString());
            return (SerializableEncryptionKeyFrame)(keepWhitespace ? serializer.Deserialize(XmlReader.Create(xml)) : serializer.Deserialize(xml));
        }
    }
}
