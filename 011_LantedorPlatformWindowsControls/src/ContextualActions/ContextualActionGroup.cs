namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations.Images;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;

    /// <summary>
    /// Base implementation of an <see cref="IContextualActionGroup"/>.
    /// </summary>
    public abstract class ContextualActionGroup : DependencyObject, IContextualActionGroup
    {
        #region Private members

        private readonly List<IContextualActionBase> m_actions = new List<IContextualActionBase>();

        #endregion

        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="Name"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(nameof(Name), typeof(string), typeof(ContextualActionGroup));

        /// <summary>
        /// Identifies the read-only <see cref="Icon"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey IconPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Icon), typeof(ImageSource), typeof(ContextualActionGroup), null);

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the unique identifier of the contextual action group.
        /// </summary>
        public abstract Guid Id { get; }

        /// <summary>
        /// Gets the actions which are part of this group.
        /// </summary>
        /// <value>The actions part of this group.</value>
        public IList<IContextualActionBase> Actions => m_actions;

        /// <summary>
        /// Gets the unique identifier of the parent group, if available.
        /// </summary>
        /// <value>The identifier of the parent group.</value>
        public Guid Group { get; private set; }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconPropertyKey.DependencyProperty); }
            protected set { this.SetValue(IconPropertyKey, value); }
        }

        /// <summary>
        /// Gets the shape.
        /// </summary>
        /// <remarks>Not used by this contextual action.</remarks>
        /// <value>The shape.</value>
        public Shape Shape => Shape.Null;

        /// <summary>
        /// Gets or sets the contextual action name.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets the ordering priority. This value must be greater or equal than 0 
        /// and less than <see cref="Int32.MaxValue"/>.
        /// </summary>
        public int Priority { get; private set; }

        /// <summary>
        /// Gets the datastore proxy.
        /// </summary>
        /// <value>The datastore proxy.</value>
        protected IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        protected IWorkspace Workspace { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextualActionGroup"/> class.
        /// </summary>
        protected ContextualActionGroup()
        {
            Priority = Int32.MaxValue;

            var attributes = GetType().GetCustomAttributes(typeof(ContextualActionGroupAttribute), true);
            if (attributes.Length == 1)
            {
                var attribute = attributes[0] as ContextualActionGroupAttribute;
                if (attribute != null)
                {
                    Priority = attribute.Priority;

                    if (!String.IsNullOrEmpty(attribute.Group))
                    {
                        Group = new Guid(attribute.Group);
                    }
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the contextual action group.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            Proxy = workspace.Proxy;
        }

        /// <summary>
        /// Builds a <see cref="MenuItem"/> from a <see cref="IContextualActionGroup"/>.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="context">The context.</param>
        /// <returns>
        /// A <see cref="MenuItem"/>
        /// </returns>
        public static MenuItem BuildMenuItem(IContextualActionGroup group, IContextualActionContext context)
        {
            return new ContextualActionGroupMenuItem(group);
        }

        /// <summary>
        /// Builds a <see cref="MenuItem" /> instance for this contextual action.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>
        /// A <see cref="MenuItem"/> instance.
        /// </returns>
        public virtual MenuItem BuildMenuItem(IContextualActionContext context)
        {
            return BuildMenuItem(this, context);
        }

        /// <summary>
        /// Can we execute the contextual action in the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        public virtual bool CanExecute(IContextualActionContext context)
        {
            return Actions != null && Actions.Any(action => action.CanExecute(context));
        }

        #endregion

        #region Sub-Classes

        /// <summary>
        /// Represents a <see cref="MenuItem"/> tailored to serve the needs of a <see cref="IContextualActionGroup"/>.
        /// </summary>
        /// <seealso cref="System.Windows.Controls.MenuItem"/>
        private sealed class ContextualActionGroupMenuItem : MenuItem
        {
            #region Private Members

            private readonly IContextualActionGroup m_group;

            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="ContextualActionGroupMenuItem"/> class.
            /// </summary>
            /// <param name="group">The group to wrap in a menu item.</param>
            public ContextualActionGroupMenuItem(IContextualActionGroup group)
            {
                this.Style = Application.Current.Resources[typeof(MenuItem)] as Style;

                m_group = group;
                var icon = new Image()
                {
                    Source = group.Icon,
                    Stretch = Stretch.None
                };
                RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
                Icon = icon;
                Header = group.Name;

                Tag = group.Id;
            }
            #endregion
        }
        #endregion
    }
}
