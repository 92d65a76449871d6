using System;

namespace Lantedor.Platform.Windows.Controls
{
    public class EntityTabRemovedEventArgs : TabItemRemovedEventArgs
    {
        /// <summary>
        /// Entity guid
        /// </summary>
        public Guid EntityGuid { get; protected set; }
        #region constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="guid">guid of the removed tab</param>
        public EntityTabRemovedEventArgs(Guid guid, int itemIndex)
        {
            ItemIndex = itemIndex;
            EntityGuid = guid;
        }
        #endregion
    }
}
