using System;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The tab of an entity was added to an EntityTabControl.
    /// </summary>
    public class EntityTabAddedEventArgs : TabItemAddedEventArgs
    {
        public EntityTabAddedEventArgs(Guid guid, int itemIndex)
            : base(itemIndex)
        {
            EntityGuid = guid;
        }

        public Guid EntityGuid { get; protected set; }
    }
}
