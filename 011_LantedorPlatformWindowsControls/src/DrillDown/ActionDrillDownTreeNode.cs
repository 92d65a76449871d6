using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// Represents a node that can contain a <see cref="RoutableAction"/>.
    /// </summary>
    public class ActionDrillDownTreeNode : DrillDownTreeNode
    {
        #region Static Constructor

        /// <summary>
        /// Static constructor for the ActionDrillDownTreeNode class.
        /// </summary>
        static ActionDrillDownTreeNode()
        {
            // Get the tree node default item container style
            var treeDefaultItemContainerStyle = Application.Current.Resources[typeof(TreeViewItem)] as Style;

            if (treeDefaultItemContainerStyle != null)
            {
                Style newItemsCountStyle = new Style(typeof(ActionDrillDownTreeNode), treeDefaultItemContainerStyle);
                Application.Current.Resources.Add(typeof(ActionDrillDownTreeNode), newItemsCountStyle);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the action
        /// </summary>
        public RoutableAction Action { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this object can navigate to the entity.
        /// </summary>
        /// <value>
        /// <c>true</c> if this object can navigate to the entity; otherwise, <c>false</c>.
        /// </value>
        public override bool CanNavigateTo
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the entity
        /// </summary>
        public IBOEntity Entity { get; private set; }

        /// <summary>
        /// Gets the action id
        /// </summary>
        public int Id { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ActionDrillDownTreeNode class.
        /// </summary>
        /// <param name="entity">The entity associated with the action.</param>
        /// <param name="actionInfo">The action information (id of information on action event).</param>
        /// <param name="proxy">The Sentinel datastore proxy.</param>
        public ActionDrillDownTreeNode(IBOEntity entity, IActionEventInfo actionInfo, IDatastoreProxy proxy)
               : base(true)
        {
            Action = actionInfo.Action;
            Entity = entity;
            Id = actionInfo.ID;

            string sEventType = TLanguage.GetString(Action.SourceEvent.EventName);
            string sActionType = TLanguage.GetString(Action.ActionName);

            //Recipients
            StringBuilder sbRecipients = new StringBuilder();
            foreach (Guid g in Action.AllRecipients)
            {
                var entReceiver = proxy.EntityManager.GetEntity<IBOEntity>(g);
                if (entReceiver != null)
                {
                    sbRecipients.Append(sbRecipients.Length == 0 ? entReceiver.Name : string.Format(", {0}", entReceiver.Name));
                }
            }

            if (string.IsNullOrWhiteSpace(sbRecipients.ToString()))
            {
                sbRecipients.Append(ActionHelper.GetActionDescription(proxy, Action));
            }

            Icon = ImageProvider.GetImageSource(Action.Icon);

            Text = string.Format("{0} ({1}) {2} {3}",
                                 sActionType,
                                 sbRecipients,
                                 TLanguage.GetString(3922).ToLower(),
                                 sEventType);
        }

        #endregion
    }
}
