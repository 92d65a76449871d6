/*
 * Describes a home-page task type by copying values from the TaskAttribute on that type. The
 * constructor only stores the type, and Initialize must be called afterwards to fill in the
 * identifier, category, order, localized name and description, and the images. Until then IsValid
 * is false. Subclasses may override Initialize or ExtractTaskAttribute and set the protected
 * setters themselves.
 */
using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Tasks;

namespace Lantedor.Synergis.Windows.Data.Tasks
{
    /// <summary>
    /// Common Class to Describe a Task; Wrapper over TaskAttribute
    /// </summary>
    public class TaskDescriptorBase : ITaskDescriptorBase
    {
        #region Properties

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value>The category.</value>
        public Guid Category { get; protected set; }

        /// <summary>
        /// Gets the description aka TooltipText.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; protected set; }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        public ImageSource Icon { get; protected set; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Identifier { get; protected set; }

        /// <summary>
        /// Gets a value indicating this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            // Valid once Identifier is non-empty, which holds after an attribute with a non-empty
            // Guid has been copied.
            get { return Identifier != Guid.Empty; }
        }

        /// <summary>
        /// Gets whether this instance is visible
        /// </summary>
        public virtual bool IsVisible
        {
            // Always true here; a subclass overrides it to hide the task.
            get { return true; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the order.
        /// </summary>
        /// <value>The order.</value>
        public int Order { get; protected set; }

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <value>The thumbnail.</value>
        public ImageSource Thumbnail { get; protected set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public Type Type { get; protected set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Class Constructor, must receive the task type
        /// </summary>
        /// <param name="taskType">Type of the task.</param>
        public TaskDescriptorBase(Type taskType)
        {
            Type = taskType;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes this instance (Trigger the TaskAttribute retrieval), meant to be virtual in case we want to bypass the
        /// attribute and explicitly set properties
        /// </summary>
        public virtual void Initialize()
        {
            ExtractTaskAttribute();
        }

        /// <summary>
        /// Extracts the task attribute.
        /// </summary>
        protected virtual void ExtractTaskAttribute()
        {
            // Passing false for inherit ignores attributes from base classes, so a subclass of a
            // task type needs its own TaskAttribute.
            var taskattribArray =
                (TaskAttribute[])Type.GetCustomAttributes(typeof(TaskAttribute), false);
            
            // With no attribute, every property keeps its earlier value, so a fresh descriptor
            // stays invalid.
            if (taskattribArray.Length != 0)
            {
                // Only keep 1st entry
                var taskAttribute = taskattribArray[0];

                Identifier = taskAttribute.Guid;
                Category = taskAttribute.Category;
                Order = taskAttribute.Order;
                // Name and Description are resolved through TLanguage once, when this runs, not on
                // each read.
                Name = TLanguage.GetString(taskAttribute.TitleId);
                Description = TLanguage.GetString(taskAttribute.DescriptionId);
                // The icon and the thumbnail are resolved once here, each from its own id.
                Icon = ImageProvider.GetImageSource(taskAttribute.IconId);
                Thumbnail = ImageProvider.GetImageSource(taskAttribute.ThumbnailId);
            }
        }
        #endregion
    }
}
