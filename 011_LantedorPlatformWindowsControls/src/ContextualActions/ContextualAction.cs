using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Input;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Resources;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations.Images;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.Pages;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Windows.Data;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Commands;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

    /// <summary>
    /// Represents the base class for all contextual actions.
    /// </summary>
    public abstract class ContextualAction : DependencyObject, IContextualAction
    {
        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="Name"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(nameof(Name), typeof(string), typeof(ContextualAction));

        /// <summary>
        /// Identifies the <see cref="SplitMenu"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SplitMenuProperty = DependencyProperty.Register(nameof(SplitMenu), typeof(ContextMenu), typeof(ContextualAction));

        /// <summary>
        /// Identifies the <see cref="Type"/> dependency proeprty.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(nameof(Type), typeof(EntityType), typeof(ContextualAction), new PropertyMetadata(EntityType.Null));

        /// <summary>
        /// Identifies the read-only <see cref="Icon"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey IconPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Icon), typeof(ImageSource), typeof(ContextualAction), null);

        /// <summary>
        /// Identifies the read-only <see cref="Shape"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey ShapePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Shape), typeof(Shape), typeof(ContextualAction), new PropertyMetadata(Shape.Null));

        #endregion

        /// <summary>
        /// Gets or sets the routed command representing this contextual action.
        /// </summary>
        public static RoutedCommand ExecuteCommand = new RoutedCommand();

        #region Public Properties

        /// <summary>
        /// Gets the unique identifier of the contextual action.
        /// </summary>
        public abstract Guid Id { get; }

        /// <summary>
        /// Gets the contexts this contextual action supports
        /// </summary>
        /// <value>The supported contexts.</value>
        public abstract IList<Guid> SupportedContexts { get; }

        /// <summary>
        /// Gets the unique identifier of the parent group, if available.
        /// </summary>
        /// <value>The identifier of the parent group.</value>
        public Guid Group { get; protected set; }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconPropertyKey.DependencyProperty); }
            protected set { SetValue(IconPropertyKey, value); }
        }

        /// <summary>
        /// Gets the shape.
        /// </summary>
        public Shape Shape
        {
            get { return (Shape)GetValue(ShapePropertyKey.DependencyProperty); }
            protected set { SetValue(ShapePropertyKey, value); }
        }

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
        public int Priority { get; protected set; }

        /// <summary>
        /// Gets or sets the context menu that contains additional items to build a split button. Only applies to action that can execute on a tile context.
        /// </summary>
        public ContextMenu SplitMenu
        {
            get { return (ContextMenu)GetValue(SplitMenuProperty); }
            set { SetValue(SplitMenuProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the underlying Security Desk context this action operates on.
        /// </summary>
        /// <value>The entity type of the underlying Security Desk context.</value>
        public EntityType Type
        {
            get { return (EntityType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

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
        /// Initializes a new instance of the <see cref="ContextualAction"/> class.
        /// </summary>
        protected ContextualAction()
        {
            Priority = Int32.MaxValue;

            var attributes = GetType().GetCustomAttributes(typeof(ContextualActionAttribute), true);
            if (attributes.Length == 1)
            {
                var attribute = attributes[0] as ContextualActionAttribute;
                if (attribute != null)
                {
                    Priority = attribute.Priority;
                    Group = attribute.Group;
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            Proxy = workspace.Proxy;
        }

        /// <summary>
        /// Builds a <see cref="MenuItem"/> from a <see cref="IContextualAction"/>.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="context">The context.</param>
        /// <returns>
        /// A <see cref="MenuItem"/>
        /// </returns>
        public static MenuItem BuildMenuItem(IContextualAction action, IContextualActionContext context)
        {
            return new ContextualActionMenuItem(action, context);
        }

        /// <summary>
        /// Builds a <see cref="MenuItem" /> instance for this contextual action.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>
        /// A <see cref="MenuItem" /> instance.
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
            return true;
        }

        /// <summary>
        /// Extracts useful entities from a context.
        /// </summary>
        /// <param name="proxy">Datastore Proxy.</param>
        /// <param name="context">Context to extract the entities from.</param>
        /// <returns>Entities found in the context.</returns>
        public static IList<Guid> ExtractEntities(IDatastoreProxy proxy, IContextualActionContext context)
        {
            return ExtractEntities(proxy, context, CommandScope.Invalid);
        }

        /// <summary>
        /// Extracts useful entities from a context.
        /// </summary>
        /// <param name="proxy">Datastore Proxy.</param>
        /// <param name="context">Context to extract the entities from.</param>
        /// <param name="scope">Command scope.</param>
        /// <returns>Entities found in the context.</returns>
        public static IList<Guid> ExtractEntities(IDatastoreProxy proxy, IContextualActionContext context, CommandScope scope)
        {
            var entities = new List<Guid>();
            if (context is IAddEntityContextualActionContext)
            {
                var entityContext = (IAddEntityContextualActionContext)context;
                entities.AddRange(entityContext.SelectedEntities);
            }
            else if (context is IConfigurationContextualActionContext)
            {
                var entityContext = (IConfigurationContextualActionContext)context;
                entities.AddRange(entityContext.SelectedEntities);
            }
            else if (context is IEntityBrowserContextualActionContext)
            {
                var entityContext = (IEntityBrowserContextualActionContext)context;
                entities.AddRange(entityContext.SelectedEntities);
            }
            else if (context is IMapContextualActionContext)
            {
                var mapContext = (IMapContextualActionContext)context;
                entities.AddRange(mapContext.SelectedEntities);
            }
            else if (context is ISystemStatusContextualActionContext)
            {
                var mapContext = (ISystemStatusContextualActionContext)context;
                entities.AddRange(mapContext.SelectedEntities);
            }
            else if (context is ITileContextualActionContext)
            {
                var tileContext = (ITileContextualActionContext)context;
                var content = tileContext.State.Content;
                if (content != null)
                {
                    var entityContentGroup = content as IEntityContentGroup;
                    if (entityContentGroup != null && scope != CommandScope.AccessPoint)
                    {
                        if (proxy != null)
                        {
                            var apg = ContentHelper.FindAssociatedAPG(proxy, content);
                            if (apg != null)
                            {
                                entities.Add(apg.EntityGuid);
                            }
                        }

                        if (entities.Count == 0)
                        {
                            Guid entityGuid = ContentHelper.FindAssociatedEntityGuid(content);
                            if (entityGuid != Guid.Empty)
                            {
                                entities.Add(entityGuid);
                            }
                        }
                    }

                    var eventContent = content as IEventContent;
                    if (eventContent != null)
                    {
                        entities.Add(eventContent.Source);
                    }

                    var entityContent = content.Current as IEntityContent;
                    if (entityContent != null && scope != CommandScope.EntityBrowser)
                    {
                        entities.Add(entityContent.EntityGuid);
                    }
                }
            }
            entities = entities.Distinct().ToList();
            if (entities.Contains(Guid.Empty))
            {
                entities.Remove(Guid.Empty);
            }
            return entities;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public IContextualAction Clone()
        {
            var clone = CreateInstanceCore() as ContextualAction;
            if (clone != null)
            {
                CloneCore(clone);
            }

            return clone;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// When overridden in a derived class, is invoked whenever clone is called.
        /// </summary>
        /// <param name="clone">The clone.</param>
        protected virtual void CloneCore(IContextualAction clone)
        {
            var cast = clone as ContextualAction;
            if (cast != null)
            {
                clone.Initialize(this.Workspace);
                cast.Icon = Icon;
                cast.Name = Name;
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever clone is called to allow derived classes to create the appropriate instance for cloning.
        /// </summary>
        /// <returns>A new instance of whatever type CloneCore was implemented on.</returns>
        protected virtual IContextualAction CreateInstanceCore()
        {
            var type = GetType();
            IContextualAction result = null;
            try
            {
                result = Activator.CreateInstance(type, true) as IContextualAction;
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Executes this contextual action for the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        public abstract bool Execute(IContextualActionContext context);

        /// <summary>
        /// Represents a <see cref="MenuItem"/> tailored to serve the needs of a <see cref="IContextualAction"/>.
        /// </summary>
        /// <seealso cref="System.Windows.Controls.MenuItem"/>
        private class ContextualActionMenuItem : MenuItem
        {
            #region Private members

            private readonly IContextualAction m_action;
            private readonly IContextualActionContext m_context;

            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="ContextualActionMenuItem"/> class.
            /// </summary>
            /// <param name="action">The action to wrap in a menu item.</param>
            /// <param name="context">The context of the of the menu item.</param>
            public ContextualActionMenuItem(IContextualAction action, IContextualActionContext context)
            {
                this.Style = Application.Current.Resources[typeof(MenuItem)] as Style;
                m_action = action;
                m_context = context;

                Header = action.Name;
                var sourceIcon = FeatureAvailabilityManager.IsSecurityCenterCompact ? (ImageSource)ShapeProvider.GetImageSource(action.Shape, 16d,
                        Application.Current.TryFindResource("ForegroundBrush") as SolidColorBrush) : action.Icon;

                if (sourceIcon == null)
                {
                    return;
                }

                var icon = new Image()
                {
                    Source = sourceIcon,
                    Stretch = Stretch.Uniform,
                    StretchDirection = StretchDirection.Both,
                    MaxHeight = 16d,
                    MaxWidth = 16d
                };

                RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
                Icon = icon;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Invoked when an unhandled <see cref="E:System.Windows.Controls.Primitives.ButtonBase.Click" /> routed event reaches an element in its route that is derived from this class.  Implement this method to add class handling for this event.
            /// </summary>
            protected override void OnClick()
            {
                base.OnClick();
                m_action.Execute(m_context);
            }

            #endregion
        }
    }
}
