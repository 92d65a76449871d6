using System.Windows;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Synergis.Windows.Data.Actions
{
    /// <summary>
    /// Defines action name, image and type.
    /// </summary>
    public class ActionTypeItem : DependencyObject
    {
        #region Public properties

        /// <summary>
        /// Gets the type of the action.
        /// </summary>
        public ActionType ActionType { get; private set; }

        /// <summary>
        /// Gets the image.
        /// </summary>
        public SmallImage Image { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ActionTypeItem"/> is active.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionTypeItem"/> class.
        /// </summary>
        /// <param name="actionType">Type of the action.</param>
        public ActionTypeItem(ActionType actionType)
            : this(actionType, TLanguage.GetString(ActionBuilder.GetName(actionType)), ActionBuilder.GetIcon(actionType))
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionTypeItem"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public ActionTypeItem(string name)
            : this(ActionType.Undefined, name, SmallImage.None)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionTypeItem"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="image">Action image.</param>
        public ActionTypeItem(string name, SmallImage image)
            : this(ActionType.Undefined, name, image)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionTypeItem"/> class.
        /// </summary>
        /// <param name="actionType">Type of the action.</param>
        /// <param name="name">The name.</param>
        /// <param name="image">Action image.</param>
        public ActionTypeItem(ActionType actionType, string name, SmallImage image)
        {
            ActionType = actionType;
            Name = name;
            Image = image;
        }
        #endregion

        #region Public Static Fields
        /// <summary>
        /// Identifies the IsActive dependency property. 
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ActionTypeItem), new PropertyMetadata(true));
        #endregion
    }
}
