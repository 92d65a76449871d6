// Stand-in for the SDK's task marking (the framework assembly is not here): what the home page shows of a task type.
using System;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    /// <summary>
    /// Records a task type's home page details; the shorter constructor passes a description id of
    /// 0, and a null or empty category gives Guid.Empty.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskAttribute : Attribute
    {
        public TaskAttribute(string guid, int titleId, string category, SmallImage iconId, LargeImage thumbnailId, int order, bool isRemotable)
            : this(guid, titleId, 0, category, iconId, thumbnailId, order, isRemotable)
        {
        }

        public TaskAttribute(string guid, int titleId, int descriptionId, string category, SmallImage iconId, LargeImage thumbnailId, int order, bool isRemotable)
        {
            Guid = new Guid(guid);
            TitleId = titleId;
            DescriptionId = descriptionId;
            Category = string.IsNullOrEmpty(category) ? Guid.Empty : new Guid(category);
            IconId = iconId;
            ThumbnailId = thumbnailId;
            Order = order;
            IsRemotable = isRemotable;
        }

        public Guid Guid { get; }

        public int TitleId { get; }

        public int DescriptionId { get; }

        public Guid Category { get; }

        public Enum IconId { get; }

        public Enum ThumbnailId { get; }

        public int Order { get; }

        public bool IsRemotable { get; }

        public TechnologyType Technology { get; set; }

        public string Hierarchy { get; set; }
    }
}
