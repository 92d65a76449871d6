using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Lantedor.Diagnostics.Logging;
using Lantedor.Video.IO.Metadata;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Serializable class for encryption key frames
    /// </summary>
    public class SerializableEncryptionKeyFrame : IXmlSerializable, IEquatable<SerializableEncryptionKeyFrame>
    {
        #region Variables

        /// <summary>
        /// Date time string format for the encrypted frames
        /// </summary>
        public const string DateTimeStringFormat = "yyyy-MM-ddTHH:mm:ss.ffff";

        /// <summary>
        /// Encryption key frame
        /// </summary>
        public EncryptionKeyFrame EncryptionKeyFrame { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public SerializableEncryptionKeyFrame()
        { }

        /// <summary>
        /// Constructor. creates an instance of SerializableEncryptionKeyFrame class
        /// </summary>
        /// <param name="encryptionKeyFrame">Encryption key frame</param>
        public SerializableEncryptionKeyFrame(EncryptionKeyFrame encryptionKeyFrame)
        {
            EncryptionKeyFrame = encryptionKeyFrame;
        }

        #endregion

        #region IXmlSerializable members

        /// <summary>
        /// Returns null because the XmlSerializer class does not call this method
        /// </summary>
        /// <returns>Always null</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the encryption key frames
        /// </summary>
        /// <param name="reader">XML reader</param>
        /// <exception cref="FormatException">Data type of timestamp cannot be converted</exception>
        /// <exception cref="XmlException">XML not well-formated</exception>
        public void ReadXml(XmlReader reader)
        {
            EncryptionKeyFrame = new EncryptionKeyFrame();

            reader.MoveToContent();
            reader.ReadStartElement();
            reader.MoveToContent();
            var timeStampString = reader.GetAttribute("FrameTimeStamp");
            EncryptionKeyFrame.Timestamp = DateTime.Parse(timeStampString);
            if (!reader.IsEmptyElement)
            {
                using (XmlReader frameReader = reader.ReadSubtree())
                {
                    while (frameReader.ReadToFollowing("Base64StringKeyData"))
                    {
                        frameReader.Read();
                        var encryptionKeyData = EncryptionKeyData.Read(Convert.FromBase64String(frameReader.ReadString()));
                        EncryptionKeyFrame.AddKey(encryptionKeyData);
                    }
                }
            }

            reader.Read();
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes the encrypted frames
        /// </summary>
        /// <param name="writer">XML writer</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("EKFrame");
            writer.WriteAttributeString("FrameTimeStamp", EncryptionKeyFrame.Timestamp.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture));

            foreach (var encryptionKeyData in EncryptionKeyFrame.EncryptionKeys)
            {
                writer.WriteElementString("Base64StringKeyData", Convert.ToBase64String(encryptionKeyData.Serialize()));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Method for equality comparison
        /// </summary>
        /// <param name="other">SerializableEncryptionKeyFrame object</param>
        public bool Equals(SerializableEncryptionKeyFrame other)
        {
            if (other == null)
            {
                return false;
            }

            var result = EncryptionKeyFrame.Timestamp.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture) == other.EncryptionKeyFrame.Timestamp.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture);
            if (result && EncryptionKeyFrame.EncryptionKeys.Count() != other.EncryptionKeyFrame.EncryptionKeys.Count())
            {
                result = false;
            }
            if (result)
            {
                for (int i = 0; i < EncryptionKeyFrame.EncryptionKeys.Count(); i++)
                {
                    if (!Convert.ToBase64String(EncryptionKeyFrame.EncryptionKeys.ElementAt(i).Serialize()).Equals(Convert.ToBase64String(other.EncryptionKeyFrame.EncryptionKeys.ElementAt(i).Serialize())))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        ///  Checks whether an object is equal to another object
        /// </summary>
        /// <param name="obj">SerializableEncryptionKeyFrame object to compare</param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return base.Equals(obj);
            }

            if (!(obj is SerializableEncryptionKeyFrame))
            {
                return false;
            }
            return Equals(obj as SerializableEncryptionKeyFrame);
        }

        /// <summary>
        /// Returns hash code for serializable encryption key frame
        /// </summary>
        public override int GetHashCode()
        {
            return EncryptionKeyFrame.GetHashCode();
        }

        #endregion
    }
}
