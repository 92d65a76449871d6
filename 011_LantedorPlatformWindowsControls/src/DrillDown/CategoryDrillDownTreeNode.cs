using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    /// <summary>
    /// Represents the node that shows the top level node in the logical tree.
    /// </summary>
    public class CategoryDrillDownTreeNode : DrillDownTreeNode
    {
        #region Static Constructor

        /// <summary>
        /// Static constructor for the CategoryDrillDownTreeNode class.
        /// </summary>
        static CategoryDrillDownTreeNode()
        {
            // Get the tree node default item container style
            Style treeDefaultItemContainerStyle = Application.Current.Resources[typeof (TreeViewItem)] as Style;

            // copy it for our own, so we don't break greek tree nodes
            if (treeDefaultItemContainerStyle != null)
            {
                Style newCategoryNodeStyle = new Style(typeof (CategoryDrillDownTreeNode), treeDefaultItemContainerStyle);
                Application.Current.Resources.Add(typeof (CategoryDrillDownTreeNode), newCategoryNodeStyle);
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Type data of the category
        /// </summary>
        private readonly EntityTypeData m_eEntityType;

        /// <summary>
        /// Flag indicating whether children can be inserted
        /// </summary>
        private readonly bool m_fCanInsertChildren;

        /// <summary>
        /// Guid for the category
        /// </summary>
        private readonly Guid m_guidCategory;

        /// <summary>
        /// Flag to indicate if the items were already gathered
        /// </summary>
        private bool m_fCategoryPopulated;

        /// <summary>
        /// Delegate to be called by the background thread putting the elements in the group
        /// </summary>
        private WaitCallback m_threadCallback;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a flag specifying whether the user can insert children.
        /// </summary>
        public bool CanInsertChildren { get { return m_fCanInsertChildren; } }

        /// <summary>
        /// Gets a category.
        /// </summary>
        public Guid Category { get { return m_guidCategory; } }

        /// <summary>
        /// Gets the category type.
        /// </summary>
        public EntityTypeData CategoryTypeData { get { return m_eEntityType; } }

        /// <summary>
        /// Gets the category type.
        /// </summary>
        public EntityType CategoryType { get { return m_eEntityType.Type; } }
        
        /// <summary>
        /// Gets the filter applied to the category.
        /// </summary>
        public EntityTypeDataFilterSet EntityTypeFilter { get; } = new EntityTypeDataFilterSet();

        /// <summary>
        /// Gets a flag indicating whether the item category has been populated.
        /// </summary>
        public bool IsCategoryPopulated
        {
            get
            {
                return m_fCategoryPopulated;
            }

            set
            {
                m_fCategoryPopulated |= value;
            }
        }

        /// <summary>
        /// Gets a delegate to be called by the background thread to populate the category.
        /// </summary>
        public WaitCallback ThreadProc
        {
            get
            {
                return m_threadCallback;
            }

            set
            {
                m_threadCallback = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CategoryDrillDownTreeNode class.
        /// </summary>
        /// <param name="eType">Type for the category</param>
        /// <param name="fCanInsertChildren">Flag that specifies whether the user can insert children</param>
        public CategoryDrillDownTreeNode(EntityType eType, bool fCanInsertChildren)
            : this(
                null,
                eType,
                fCanInsertChildren)
        {
            EntityTypeDefinition typeDefinition = GlobalTypes.GetEntityDefinition(eType);
            this.Text= TLanguage.GetString(typeDefinition.PluralNameUpperCaseResourceID);
        }

        /// <summary>
        /// Initializes a new instance of the CategoryDrillDownTreeNode class.
        /// </summary>
        /// <param name="sText">Text to show on the node</param>
        /// <param name="eType">Type for the category</param>
        /// <param name="fCanInsertChildren">Flag that specifies whether the user can insert children</param>
        public CategoryDrillDownTreeNode(string sText, EntityType eType, bool fCanInsertChildren)
           : this(
               sText,
               new EntityTypeData(eType),
               fCanInsertChildren,
               ImageProvider.GetImageSource(eType.GetSmallImage()))
        {
        }

        /// <summary>
        /// Initializes a new instance of the CategoryDrillDownTreeNode class.
        /// </summary>
        /// <param name="sText">Text to show on the node</param>
        /// <param name="eType">Type for the category</param>
        /// <param name="fCanInsertChildren">Flag that specifies whether the user can insert children</param>
        /// <param name="icon">The icon used on the category node</param>
        public CategoryDrillDownTreeNode(string sText, EntityTypeData eType, bool fCanInsertChildren, ImageSource icon)
            : this(
                sText,
                fCanInsertChildren)
        {

            m_eEntityType = eType;
            Icon = icon;
        }

        /// <summary>
        /// Initializes a new instance of the CategoryDrillDownTreeNode class.
        /// </summary>
        /// <param name="sText">Text to show on the node</param>
        /// <param name="image">Icon used as the node is not type-specific</param>
        /// <param name="fCanInsertChildren">Flag that specifies whether the user can insert children</param>
        public CategoryDrillDownTreeNode(string sText, Images.SmallImage image, bool fCanInsertChildren)
           : this(
               sText,
               fCanInsertChildren)
        {
            m_eEntityType = EntityTypeData.None;
            Icon = ImageProvider.GetImageSource(image);
        }

        #endregion

        #region Private Constructor

        /// <summary>
        /// Initializes a new instance of the CategoryDrillDownTreeNode class.
        /// </summary>
        /// <param name="sText">Text to show on the node</param>
        /// <param name="fCanInsertChildren">Flag that specifies whether the user can insert children</param>
        private CategoryDrillDownTreeNode(string sText, bool fCanInsertChildren)
            : base(false)
        {

            Text = sText;
            m_fCategoryPopulated = false;
            m_fCanInsertChildren = fCanInsertChildren;
            m_guidCategory = Guid.NewGuid();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Removes the item from the list of items
        /// </summary>
        /// <param name="drillDownTreeNode">Item to remove</param>
        public void Remove(IDrillDownTreeNode drillDownTreeNode)
        {
            if (Items != null && Items.Count > 0 && Items.Contains(drillDownTreeNode))
            {
                Items.Remove(drillDownTreeNode);

                if (Items.Count == 0)
                {
                    Items.Add(new EmptyDrillDownTreeNode());
                }
            }
        }
        #endregion
    }
}
