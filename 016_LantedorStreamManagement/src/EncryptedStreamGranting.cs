/*
 * Describes, for XML exchange, a set of encryption-key sequences tied to one source and time zone
 * index. EncryptedStreamGranting holds the source, the time zone index, a format version and an
 * ordered list of EncryptionKeySequence, and each sequence holds a start and end time with its key
 * frames. XmlSerializer sees only the short-named string and array properties, which convert to
 * and from the typed Version, DateTime and List members marked XmlIgnore. The copy constructors
 * build new sequence lists, and equality compares the scalar fields first and then each list
 * element in order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Lantedor.VideoSurveillance.Common;
using System;
using System.Linq;

namespace Lantedor.StreamManagement
{
	[Serializable]
	[XmlRoot("ESG")]
	public class EncryptedStreamGranting
	{
		[XmlIgnore]
		public Version SerializationVersion { get; set; }

		/// <summary>
		/// Round-trips the version through its dotted text, e.g. 1.0 is written as "1.0" and read
		/// back with Version.Parse, which throws on malformed text.
		/// </summary>
		[XmlElement("V")]
		public string SerializationVersionXml
		{
			get{ return SerializationVersion.ToString(); }
			set{ SerializationVersion = Version.Parse(value); }
		}

		[XmlElement("US")]
		public UniqueSource UniqueSource { get; set; }

		[XmlElement("TZI")]
		public string TimeZoneIndex { get; set; }

		[XmlIgnore]
		public List<EncryptionKeySequence> EncryptionKeySequences { get; set; }

		/// <summary>
		/// XmlSerializer reads and writes this array instead of the list; the getter returns a new
		/// array and the setter replaces the list with a copy, so editing the returned array leaves
		/// the list unchanged.
		/// </summary>
		[XmlArray("ES")]
		[XmlArrayItem("S")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EncryptionKeySequence[] EncryptionKeySequencesArray
		{
			get { return EncryptionKeySequences.ToArray(); }
			set { EncryptionKeySequences = value.ToList(); }
		}

		/// <summary>
		/// XmlSerializer needs this parameterless constructor; version 1.0 is set here so the V
		/// element always has text to write.
		/// </summary>
		public EncryptedStreamGranting()
		{
			UniqueSource = null;
			EncryptionKeySequences = new List<EncryptionKeySequence>();
			TimeZoneIndex = "";
			SerializationVersion = new Version(1, 0);
		}

		/// <summary>
		/// Keeps the caller's list object itself, so later changes the caller makes to that list
		/// show in this instance.
		/// </summary>
		public EncryptedStreamGranting(UniqueSource uniqueSource,string timeZoneIndex, Version version, List<EncryptionKeySequence> encryptionKeySequences)
		{
			UniqueSource = uniqueSource;
			EncryptionKeySequences = encryptionKeySequences;
			TimeZoneIndex = timeZoneIndex;
			SerializationVersion = version;
		}

		/// <summary>
		/// Builds a new list of copied sequences, while the UniqueSource and Version objects are
		/// shared with the source instance.
		/// </summary>
		public EncryptedStreamGranting(EncryptedStreamGranting encryptedStreamGranting)
		{
			UniqueSource = encryptedStreamGranting.UniqueSource;
			TimeZoneIndex = encryptedStreamGranting.TimeZoneIndex;
			SerializationVersion = encryptedStreamGranting.SerializationVersion;
			EncryptionKeySequences = new List<EncryptionKeySequence>();
			foreach (var encryptionKeySequence in encryptedStreamGranting.EncryptionKeySequences)
				{
					EncryptionKeySequences.Add(new EncryptionKeySequence(encryptionKeySequence));
				}
		}

		public bool Equals(EncryptedStreamGranting other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this,other))
				return true;

			// The count check runs first so the loop below never indexes past the shorter list;
			// sequences are then compared pairwise by index, so the same sequences in another
			// order make the objects unequal.
			bool equal = other.UniqueSource.Equals(UniqueSource)
						 && other.TimeZoneIndex.Equals(TimeZoneIndex)
						 && SerializationVersion == other.SerializationVersion
						 && EncryptionKeySequences.Count == other.EncryptionKeySequences.Count;

			if (equal)
				for (int i = 0; i < EncryptionKeySequences.Count; i++)
					if (!EncryptionKeySequences[i].Equals(other.EncryptionKeySequences[i]))
					{
						equal = false;
						break;
					}

			return equal;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != typeof (EncryptedStreamGranting))
				return false ;
			return Equals((EncryptedStreamGranting)obj);
		}

		public override int GetHashCode()
		{
			// Hashes the list count instead of its contents; objects equal under Equals still hash
			// alike, since Equals requires equal counts.
			return UniqueSource.GetHashCode() ^ TimeZoneIndex.GetHashCode() ^ SerializationVersion.GetHashCode() ^
			             EncryptionKeySequences.Count.GetHashCode();
		}
	}

	[Serializable]
	[XmlRoot("EKS")]
	public class EncryptionKeySequence : IEquatable<EncryptionKeySequence>
	{
		[XmlIgnore]
		public const string DateTimeStringFormat = "yyyy-MM-ddTHH:mm:ss.ffff";

		[XmlIgnore]
		public List<SerializableEncryptionKeyFrame> SerializableEncryptionKeyFrames { get; set; }

		[XmlArray("SEKF")]
		[XmlArrayItem("SKF")]
		[EditorBrowsable(EditorBrowsableState.Never)]

		public SerializableEncryptionKeyFrame[] SerializableEncryptionKeyFrameArray
		{
			get { return SerializableEncryptionKeyFrames.ToArray(); }
			set { SerializableEncryptionKeyFrames = value.ToList(); }
		}

		[XmlIgnore]
		public DateTime StartTime { get; set; }

		[XmlAttribute("StartTime")]
		public string StartTimeString
		{
			get { return StartTime.ToString(DateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture); }
			set { StartTime = DateTime.Parse(value); }
		}

		[XmlIgnore]
		public DateTime EndTime { get; set; }

		[XmlAttribute("EndTime")]
		public string EndTimeString
		{
			get { return EndTime.ToString(DateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture); }
			set { EndTime = DateTime.Parse(value); }
		}

		public EncryptionKeySequence()
		{
			SerializableEncryptionKeyFrames = new List<SerializableEncryptionKeyFrame>();
		}

		public EncryptionKeySequence(DateTime startTime, DateTime endTime, List<SerializableEncryptionKeyFrame> encryptionKeyFrames)
		{
			StartTime = startTime;
			EndTime = endTime;
			SerializableEncryptionKeyFrames = encryptionKeyFrames;
		}

		/// <summary>
		/// The new list holds the same frame objects as the source sequence, so frames are shared
		/// between the copies.
		/// </summary>
		public EncryptionKeySequence(EncryptionKeySequence eks)
		{
			    StartTime = eks.StartTime;
			    EndTime = eks.EndTime;
			    SerializableEncryptionKeyFrames = eks.SerializableEncryptionKeyFrames;
			    SerializableEncryptionKeyFrames = new List<SerializableEncryptionKeyFrame>();
			    foreach (var encryptionKeyFrame in eks.SerializableEncryptionKeyFrames)
			   {
			   	SerializableEncryptionKeyFrames.Add(encryptionKeyFrame);
			   }
		}

		public bool Equals(EncryptionKeySequence other)
		{
			if (other == null)
				return false;
			// Times are compared through their formatted strings, which keep four
			// fractional-second digits, so e.g. 12:00:00.00005 and 12:00:00.00009 both become
			// 12:00:00.0000 and count as equal; frames are then compared by index.
			bool equal = StartTimeString == other.StartTimeString && EndTimeString == other.EndTimeString
						 && SerializableEncryptionKeyFrames.Count == other.SerializableEncryptionKeyFrames.Count;
			if (equal)
				for (int i = 0; i < SerializableEncryptionKeyFrames.Count; i++)
					if (!SerializableEncryptionKeyFrames[i].Equals(other.SerializableEncryptionKeyFrames[i]))
					{
						equal = false;
						break;
					}
			return equal;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return base.Equals(obj);
			if (!(obj is EncryptionKeySequence))
				return false;
			return Equals(obj as EncryptionKeySequence);
		}

		public override int GetHashCode()
		{
			return StartTime.GetHashCode() ^ EndTime.GetHashCode() ^ SerializableEncryptionKeyFrames.Count.GetHashCode();
		}
	}
}
