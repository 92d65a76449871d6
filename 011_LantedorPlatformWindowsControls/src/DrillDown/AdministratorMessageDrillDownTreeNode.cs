using System;
using System.Windows;
using System.Windows.Controls;

using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;


namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    /// <summary>
    /// Represents the node that shows the administator message instructing the user to upgrade/downgrade.
    /// </summary>
    public class AdministratorMessageDrillDownTreeNode : DrillDownTreeNode
    {
        #region Static Constructor

        /// <summary>
        /// Static constructor for the AdministratorMessageDrillDownTreeNode class.
        /// </summary>
        static AdministratorMessageDrillDownTreeNode()
        {
            // Get the tree node default item container style
            Style treeDefaultItemContainerStyle = Application.Current.Resources[typeof (TreeViewItem)] as Style;

            // copy it for our own, so we don't break greek tree nodes
            if ((treeDefaultItemContainerStyle != null) && !Application.Current.Resources.Contains(typeof(AdministratorMessageDrillDownTreeNode)))
            {
                Style newItemsCountStyle = new Style(typeof (AdministratorMessageDrillDownTreeNode), treeDefaultItemContainerStyle);
                Application.Current.Resources.Add(typeof (AdministratorMessageDrillDownTreeNode), newItemsCountStyle);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes new instance of the <see cref="AdministratorMessageDrillDownTreeNode"/> class.
        /// </summary>
        public AdministratorMessageDrillDownTreeNode()
            : base(false)
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Warning);
            Text = TLanguage.GetString(10941);
        }
        #endregion
    }
}
