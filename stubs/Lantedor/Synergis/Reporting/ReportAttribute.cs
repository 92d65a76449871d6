// Stand-in for the reporting framework's report marking (the framework assembly is not here): what the client shows of
// a report type.
using System;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ReportAttribute : Attribute
    {
        public ReportAttribute(string guid, int titleId, string category, SmallImage iconId, object thumbnailId, int descriptionId, int order, TechnologyType technology)
        {
            Guid = new Guid(guid);
            TitleId = titleId;
            Category = string.IsNullOrEmpty(category) ? Guid.Empty : new Guid(category);
            IconId = iconId;
            ThumbnailId = thumbnailId as Enum;
            DescriptionId = descriptionId;
            Order = order;
            Technology = technology;
        }

        public Guid Guid { get; }

        public int TitleId { get; }

        public Guid Category { get; }

        public SmallImage IconId { get; }

        public Enum ThumbnailId { get; }

        public int DescriptionId { get; }

        public int Order { get; }

        public TechnologyType Technology { get; }
    }
}
