using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Routables.Actions;
using System;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls.Actions
{
    public class ActionEntitySelectionCtl : ActionConfigCtlBase
    {
        public static readonly DependencyProperty EntityTypeTextProperty = DependencyProperty.Register(nameof(EntityTypeText), typeof(string), typeof(ActionEntitySelectionCtl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty SelectedEntityProperty = DependencyProperty.Register(nameof(SelectedEntity), typeof(Guid), typeof(ActionEntitySelectionCtl), new PropertyMetadata(Guid.Empty, OnPropertySelectedEntityChanged));
        private ComboEntityBrowser m_comboEntityBrowser;

        /// <summary>
        /// Gets the description of the entity type handled by this control.
        /// </summary>
        public string EntityTypeText
        {
            get
            {
                return (string)GetValue(EntityTypeTextProperty);
            }

            private set
            {
                SetValue(EntityTypeTextProperty, value);
            }
        }

        /// <summary>
        /// Validates if the entity selection is valid.
        /// </summary>
        /// <value>true if the user selected a valid entity and false otherwise.</value>
        public override bool IsStateValid => SelectedEntity != Guid.Empty || this.SupportsWildcard;

        /// <summary>
        /// Gets the selected entity, which is the recipient of the action.
        /// </summary>
        public Guid SelectedEntity
        {
            get
            {
                return (Guid)this.GetValue(SelectedEntityProperty);
            }
            private set
            {
                this.SetValue(SelectedEntityProperty, value);
            }
        }

        #region Child APIs

        /// <summary>
        /// Gets a value indicating whether allow synchronized entities is visible.
        /// </summary>
        protected virtual bool AllowSynchronizedEntities => true;

        /// <summary>
        /// Gets the <see cref="Lantedor.Synergis.Common.Config.IEntityTypeCollection"/> the entity types supported.
        /// </summary>
        protected virtual IEntityTypeCollection SupportedEntityTypes => null;

        #endregion
        /// <summary>
        /// Initializes all the class static members.
        /// </summary>
        /// <remarks/>
        static ActionEntitySelectionCtl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionEntitySelectionCtl), new FrameworkPropertyMetadata(typeof(ActionEntitySelectionCtl)));
        }

        /// <summary>
        /// Called to cleanup all resources that this object is using.
        /// </summary>
        public override void Dispose()
        {
            UnsubscribeEntityBrowser();

            if (m_comboEntityBrowser != null)
            {
                m_comboEntityBrowser.Dispose();
                m_comboEntityBrowser = null;
            }

            base.Dispose();
        }

        private static void OnPropertySelectedEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ActionEntitySelectionCtl)?.OnSelectedEntityChanged();
        }

        /// <summary>
        /// component default for applying the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            m_comboEntityBrowser = Template.FindName("PART_ComboEntityBrowser", this) as ComboEntityBrowser;

            InitializeEntityBrowser();
        }

        private void OnComboEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            if (m_comboEntityBrowser != null
             && SelectedEntity != m_comboEntityBrowser.SelectedEntity)
            {
                SelectedEntity = m_comboEntityBrowser.SelectedEntity;
            }
        }

        /// <summary>
        /// Initializes the control with the workspace and the action.
        /// </summary>
        /// <param name="workspace">The <see cref="IWorkspace" />.</param>
        /// <param name="action">The <see cref="RoutableAction" />.</param>
        /// <param name="actionUsage">The <see cref="Lantedor.Synergis.Common.Interfaces.Actions.ActionUsage"/> that defines the objectives of the action config control.</param>
        public override void Initialize(IWorkspace workspace, RoutableAction action, ActionUsage actionUsage)
        {
            base.Initialize(workspace, action, actionUsage);

            //Text for the control header
            EntityTypeText = string.Empty;
            if (Action.RecipientEntityTypes.Count == 1)
            {
                EntityType entityType = Action.RecipientEntityTypes[0];
                if (entityType != EntityType.Unknown)
                {
                    EnumerationAttribute enumerationAttribute = entityType.GetEnumerationAttribute();
                    if (enumerationAttribute != null)
                    {
                        EntityTypeText = TLanguage.GetString(enumerationAttribute.ResourceId);
                    }
                }
            }
            if (string.IsNullOrEmpty(EntityTypeText))
            {
                EntityTypeText = TLanguage.GetString(712);
            }

            UpdateAction(action);
        }

        /// <summary>
        /// Called when the action is modified.
        /// </summary>
        public override void UpdateAction(RoutableAction action)
        {
            base.UpdateAction(action);
            SelectedEntity = Action.Recipient;
        }

        #region virtual methods

        /// <summary>
        /// This method is raised when the <see cref="SelectedEntity" /> is modified.
        /// It sets the recipient of the action and notifies the modification.
        /// </summary>
        protected virtual void OnSelectedEntityChanged()
        {
            if (m_comboEntityBrowser != null
             && SelectedEntity != m_comboEntityBrowser.SelectedEntity)
            {
                m_comboEntityBrowser.SelectEntity(SelectedEntity);
            }

            Action.Recipient = SelectedEntity;
            OnModified();
        }

        #endregion

        #region ComboEntityBrowser

        /// <summary>
        /// Initializes and configures the sub view in the ComboEntityBrowser.
        /// </summary>
        private void InitializeEntityBrowser()
        {
            if (m_comboEntityBrowser != null)
            {
                m_comboEntityBrowser.Initialize(Workspace);
                if (SupportsWildcard)
                {
                    m_comboEntityBrowser.IsEmptyGuidAllowed = true;
                    m_comboEntityBrowser.EmptySelectionMessage = TLanguage.GetString(345);
                }

                m_comboEntityBrowser.EntityTypes.Clear();
                m_comboEntityBrowser.SelectableEntityTypes.Clear();

                if (this.SupportedEntityTypes != null
                 && this.SupportedEntityTypes.Count > 0)
                {
                    foreach (var entityType in this.SupportedEntityTypes)
                    {
                        var subTypes = this.SupportedEntityTypes[entityType];
                        if (subTypes.Count > 0)
                        {
                            foreach (var subType in subTypes)
                            {
                                m_comboEntityBrowser.EntityTypes.Add(entityType, new[] { subType });
                            }
                        }
                        else
                        {
                            m_comboEntityBrowser.EntityTypes.Add(entityType, new byte[] { });
                        }

                        m_comboEntityBrowser.SelectableEntityTypes.Add(entityType);
                    }

                    m_comboEntityBrowser.AllowSynchronizedEntities = this.AllowSynchronizedEntities;
                }
                else
                {
                    foreach (var entityType in Action.RecipientEntityTypes)
                    {
                        m_comboEntityBrowser.EntityTypes.Add(entityType, new byte[] { });
                        m_comboEntityBrowser.SelectableEntityTypes.Add(entityType);
                    }
                }

                var viewType = EntityBrowserViewType;
                if (viewType != null)
                {
                    m_comboEntityBrowser.ClearFilter();
                    m_comboEntityBrowser.ViewType = viewType;
                }
                else
                {
                    m_comboEntityBrowser.AutoDetermineMode();
                }
                m_comboEntityBrowser.AllowSynchronizedEntities = AllowSynchronizedEntities;

                m_comboEntityBrowser.Refresh();

                SubscribeEntityBrowser();

                if (SelectedEntity != m_comboEntityBrowser.SelectedEntity)
                {
                    m_comboEntityBrowser.SelectEntity(SelectedEntity);
                }
            }
        }

        #endregion

        #region children API

        /// <summary>
        /// Gets the view type.
        /// </summary>
        /// <value>The type of the view.</value>
        protected virtual Type EntityBrowserViewType => null;

        private void SubscribeEntityBrowser()
        {
            if (m_comboEntityBrowser != null)
            {
                m_comboEntityBrowser.SelectionChanged += this.OnComboEntityBrowserSelectionChanged;
            }
        }

        private void UnsubscribeEntityBrowser()
        {
            if (m_comboEntityBrowser != null)
            {
                m_comboEntityBrowser.SelectionChanged -= this.OnComboEntityBrowserSelectionChanged;
            }
        }

        #endregion
    }
}
