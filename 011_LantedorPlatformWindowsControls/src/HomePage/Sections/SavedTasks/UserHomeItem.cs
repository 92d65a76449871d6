using Lantedor.Sentinel.Common.Interfaces.Tasks;
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.HomePage.Sections.SavedTasks
{
    /// <summary>
    /// Representation of a single user task to be used in the home page.
    /// </summary>
    public class UserHomeItem : DependencyObject, ITaskTemplateItem, IHomeItem
    {
        /// <summary>
        /// Gets the fields.
        /// </summary>
        public List<string> Fields
        {
            get { return (List<string>)GetValue(FieldsKey.DependencyProperty); }
            set { SetValue(FieldsKey, value); }
        }

        /// <inheritdoc/>
        public virtual string HomeGroup { get; set; }

        /// <inheritdoc/>
        public virtual string HomeHierarchy
        {
            get { return m_hierarchy; }
        }

        /// <inheritdoc/>
        public virtual ImageSource HomeIcon { get; }

        /// <inheritdoc/>
        public virtual Guid HomeId { get; }

        /// <inheritdoc/>
        public HomeItemType HomeItemType { get; set; }

        /// <inheritdoc/>
        public virtual List<IHomeSubItem> HomeSubItems { get; }

        /// <inheritdoc/>
        public virtual TechnologyType HomeTechnology
        {
            get { return m_technology; }
        }

        /// <inheritdoc/>
        public virtual bool IsAvailable { get; set; }

        /// <inheritdoc/>
        public virtual bool IsFavorite { get; set; }

        /// <inheritdoc/>
        public virtual bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the name of the task. The name is filled from the User task or from the task group depending on the item type.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <inheritdoc/>
        public virtual int SearchRelevance { get; set; }

        /// <inheritdoc/>
        public virtual Guid TaskSubType { get; }

        /// <inheritdoc/>
        public virtual Guid TaskType { get; }

        /// <inheritdoc/>
        public virtual Guid Type { get; }

        /// <inheritdoc/>
        public IWorkspace Workspace { get; set; }

        /// <inheritdoc/>
        public virtual Guid EntityGuid
        {
            get; 
        }

        /// <summary>
        /// Static value to get the dependency property for the <see cref="Name"/> property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(UserHomeItem));

        /// <summary>
        /// Send the fields text to the UI.
        /// </summary>
        private static readonly DependencyPropertyKey FieldsKey = DependencyProperty.RegisterReadOnly("Fields", typeof(List<string>), typeof(UserHomeItem), new PropertyMetadata(null));

        /// <summary>
        /// Will be filled while casting from a IFolder type created by the task editor, to a parent type that will be displayed in the home page.
        /// </summary>
        private string m_hierarchy = string.Empty;

        /// <summary>
        /// The technology type for this item. We do not know the technology type here, so we leave it unspecific.
        /// </summary>
        private TechnologyType m_technology;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserHomeItem"/> class.
        /// </summary>
        public UserHomeItem()
        {

        }

        /// <inheritdoc/>
        public virtual bool Delete()
        {
            return false;
        }

        /// <inheritdoc/>
        public virtual bool Execute()
        {
            return false;
        }

        /// <inheritdoc/>
        public virtual bool Execute(IHomeSubItem subItem)
        {
            return false;
        }

        /// <inheritdoc/>
        public virtual bool Move(Guid destinationId, Guid currentTaskGroupLocation)
        {
            return false;
        }

        /// <inheritdoc/>
        public virtual bool Rename(string name)
        {
            return false;
        }
    }
}
