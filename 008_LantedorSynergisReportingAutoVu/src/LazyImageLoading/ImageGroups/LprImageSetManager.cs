/*
 * Holds the image field sets registered for a report and routes rows to them. Registration goes
 * through the abstract CreateImageSet, so each subclass picks the field set type while this class
 * keeps the list. Visibility is worked out on every read from the report fields' IsVisible flags.
 * ExtractPlateReadInfo uses only visible sets, whereas SetImages walks every registered set.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantedor.LicensePlateManagement.Common.Images;
using Lantedor.LicensePlateManagement.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.ImageGroups
{
    public abstract class LprImageSetManager : ILprImageSetManager
    {
        private readonly List<ILprImageFieldSet> m_imageSets;
        private readonly IFieldCollection m_reportFields;

        protected LprImageSetManager(IFieldCollection reportFields)
        {
            Guard.ArgumentNotNull(reportFields, "reportFields");
            m_reportFields = reportFields;

            m_imageSets = new List<ILprImageFieldSet>();
        }

        /// <summary>
        /// <see cref="ILprImageSetManager.VisibleImageFieldSets"/>
        /// </summary>
        public IReadOnlyCollection<ILprImageFieldSet> VisibleImageFieldSets
        {
            get
            {
                // A set counts as visible when any visible field name matches one of its image
                // columns. This query is lazy and runs again for each set, so the flags are read
                // at call time. For example, if only a context image field is visible, a set whose
                // ContextImageColumn has that name is kept even though its plate image field is
                // hidden.
                IEnumerable<string> visibleFields = m_reportFields
                    .Where(field => field.IsVisible)
                    .Select(field => field.Name);

                return m_imageSets
                    .Where(group => visibleFields.Any(group.IsColumnIncluded))
                    .ToList();
            }
        }

        /// <summary>
        /// <see cref="ILprImageSetManager.ImageFieldSets"/>
        /// </summary>
        public IReadOnlyCollection<ILprImageFieldSet> ImageFieldSets
        {
            // Exposes the live list without copying, so later registrations show through it.
            get { return m_imageSets; }
        }

        /// <summary>
        /// <see cref="ILprImageSetManager.HasVisibleFields"/>
        /// </summary>
        public bool HasVisibleFields
        {
            get
            {
                // Builds the full visible list each time just to test for one element.
                return VisibleImageFieldSets.Any();
            }
        }

        #region RegisterImageSet

        /// <summary>
        /// <see cref="ILprImageSetManager.RegisterImageSet(string, string, string)"/>
        /// </summary>
        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField)
        {
            RegisterImageSet(plateReadField, lprImageField, contextImageField, null);
        }

        /// <summary>
        /// <see cref="ILprImageSetManager.RegisterImageSet(string, string, string, string)"/>
        /// </summary>
        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField,
            string tireOrOverviewImageField)
        {
            // Registrations are not checked for duplicates; registering the same columns twice
            // gives two sets that both produce info for a row.
            m_imageSets.Add(CreateImageSet(plateReadField, lprImageField, contextImageField, tireOrOverviewImageField));
        }

        #endregion

        /// <summary>
        /// <see cref="ILprImageSetManager.ExtractPlateReadInfo"/>
        /// </summary>
        public ICollection<PlateReadInfo> ExtractPlateReadInfo(DataRow row)
        {
            // A null row yields an empty list rather than null.
            if (row == null)
            {
                return new List<PlateReadInfo>();
            }

            // Sets that find no plate read for the row are dropped, so the list can be shorter
            // than the number of visible sets.
            return VisibleImageFieldSets
                .Select(group => group.GetPlateReadInfo(row))
                .Where(plate => plate != null)
                .ToList();
        }

        /// <summary>
        /// <see cref="ILprImageSetManager.SetImages"/>
        /// </summary>
        public bool SetImages(ICollection<DataRow> dataRows, ICollection<LprImageData> imageData)
        {
            if (dataRows == null || imageData == null)
            {
                return false;
            }

            bool result = false;
            // ToDictionary throws ArgumentException if two image data entries share an ImageKey.
            var dataSetLookup = imageData.ToDictionary(s => s.ImageKey);

            foreach (DataRow row in dataRows)
            {
                // Every registered set is tried, visible or not, and a row can receive images
                // through more than one set.
                foreach (ILprImageFieldSet imageGroup in m_imageSets)
                {
                    PlateReadInfo plate = imageGroup.GetPlateReadInfo(row);
                    if (plate == null || !dataSetLookup.ContainsKey(plate.ImageKey)) continue;

                    // The result is true if any set wrote at least one column on any row.
                    result |= imageGroup.SetImages(row, dataSetLookup[plate.ImageKey]);
                }
            }

            return result;
        }

        /// <summary>
        /// Create the image field definition
        /// </summary>
        /// <param name="plateReadField">Reference to the PlateRead column</param>
        /// <param name="lprImageField">Reference to the Plate Image column</param>
        /// <param name="contextImageField">Reference to the Context Image column</param>
        /// <param name="tireOrOverviewImageField">Reference to the Overview or Tire Image column</param>
        /// <returns>The created collection of fields</returns>
        protected abstract ILprImageFieldSet CreateImageSet(
            string plateReadField,
            string lprImageField,
            string contextImageField,
            string tireOrOverviewImageField);
    }
}
