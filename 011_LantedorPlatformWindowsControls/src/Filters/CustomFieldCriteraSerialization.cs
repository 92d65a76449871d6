/*
 * Writes and reads a list of custom field criteria in a binary layout: an Int32 marker of -2, a
 * version byte, a criterion count, and then each criterion. Each criterion is a UInt16 type tag
 * followed by the payload that RangeCriterion or ValueCriterion writes. Serialize and Deserialize
 * each hand every item to a private helper, so the reader must read fields in exactly the order
 * the writer emits them. Deserialize returns null rather than throwing when the stream is null,
 * the marker is not -2, or the version byte is not 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    public static class CustomFieldCriteraSerialization
    {
        /// <summary>
        /// Written as one byte after the marker. Deserialize accepts only this value, so changing
        /// it makes data written with the old value read back as null.
        /// </summary>
        const int CURRENT_VERSION = 1;

        public static IList<ICustomFieldCriterion> Deserialize(BinaryReader stream)
        {
            if (stream != null)
            {
                int version = stream.ReadInt32();
                // Any other marker, such as 0 or -1, skips to the final return of null without
                // reading further.
                if (version == -2)
                {
                    byte customfieldCriteriaVersion = stream.ReadByte();
                    switch (customfieldCriteriaVersion)
                    {
                        case CURRENT_VERSION:
                            IList<ICustomFieldCriterion> criteria = new List<ICustomFieldCriterion>();
                            int criteriaCount = stream.ReadInt32();
                            for (int criteriaIndex = 0; criteriaIndex < criteriaCount; criteriaIndex++)
                            {
                                ICustomFieldCriterion criterion = CustomFieldCriteraSerialization.DeserializeCriterion(stream);
                                // A tag that matches no case yields null and is dropped, so the
                                // list can be shorter than the stored count.
                                if (criterion != null)
                                {
                                    criteria.Add(criterion);
                                }
                            }
                            return criteria;
                    }
                }
            }

            return null;
        }

        public static void Serialize(BinaryWriter stream, IList<ICustomFieldCriterion> criteria)
        {
            if (stream != null)
            {
                stream.Write(-2);
                stream.Write((byte)CURRENT_VERSION);

                // A null list is written as a count of zero, so it reads back as an empty list,
                // not null; null entries are written as nothing and not counted.
                int criteriaCount = (criteria == null) ? 0 : criteria.Count(criterion => criterion != null);
                stream.Write(criteriaCount);
                if (criteriaCount > 0)
                {
                    foreach (ICustomFieldCriterion criterion in criteria)
                    {
                        CustomFieldCriteraSerialization.SerializeCriterion(stream, criterion);
                    }
                }
            }
        }

        private static void SerializeCriterion(BinaryWriter stream, ICustomFieldCriterion criterion)
        {
            if (stream != null && criterion != null)
            {
                // The tag is written before the switch, so a None criterion leaves its tag in the
                // stream before throwing.
                stream.Write((UInt16)criterion.CriterionType);
                switch (criterion.CriterionType)
                {
                    case CriterionType.Range: RangeCriterion.Serialize(stream, criterion as RangeCriterion); break;
                    case CriterionType.Value: ValueCriterion.Serialize(stream, criterion as ValueCriterion); break;
                    case CriterionType.None: throw new ArgumentOutOfRangeException("criterion", "criterion has no valid DataType");
                }
            }
        }

        private static ICustomFieldCriterion DeserializeCriterion(BinaryReader stream)
        {
            ICustomFieldCriterion criterion = null;
            if (stream != null)
            {
                // This read must stay UInt16 to match the cast that SerializeCriterion writes.
                CriterionType customFieldType = (CriterionType)stream.ReadUInt16();
                switch (customFieldType)
                {
                    case CriterionType.Range: criterion = RangeCriterion.Deserialize(stream); break;
                    case CriterionType.Value: criterion = ValueCriterion.Deserialize(stream); break;
                    case CriterionType.None: throw new ArgumentOutOfRangeException("stream", "Deserialised criterion has no valid DataType");
                }
            }

            return criterion;
        }
    }
}
