// Stand-in for the client's report catalogue (the host framework is not here): the description of a report type read
// from its ReportAttribute.
using System;
using System.Reflection;
using System.Windows.Media;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting;

namespace Lantedor.Epsilon.Common.Interfaces.Reporting
{
    public class ReportDescriptor
    {
        public ReportDescriptor(Type reportType)
        {
            Type = reportType;
            ReportAttribute attribute = reportType.GetCustomAttribute<ReportAttribute>(false);
            if (attribute != null)
            {
                Identifier = attribute.Guid;
                Category = attribute.Category;
                Order = attribute.Order;
                Name = TLanguage.GetString(attribute.TitleId);
                Description = TLanguage.GetString(attribute.DescriptionId);
                Technology = attribute.Technology;
                Thumbnail = attribute.ThumbnailId == null ? null : ImageProvider.GetImageSource(attribute.ThumbnailId);
            }
        }

        public Type Type { get; }

        public Guid Identifier { get; }

        public Guid Category { get; }

        public int Order { get; }

        public string Name { get; }

        public string Description { get; }

        public ImageSource Thumbnail { get; }

        public TechnologyType Technology { get; }
    }
}
