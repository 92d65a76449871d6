/*
 * Wraps one datastore entity, looked up by Guid through the proxy's entity manager, as a bindable
 * display item. Construction runs Initialize, which fetches the business entity, fills name,
 * logical number and status flags through UpdateStatus, then copies the type once. The status
 * flags are dependency properties whose change callbacks forward to virtual hooks for subclasses,
 * and only the synchronizing hook rebuilds the icon. The icon is built lazily on the first read of
 * Icon, and is rebuilt when RaiseInvalidated reports synchronization, state or custom-icon
 * changes, or when ShowStatus changes after the icon exists. Equality depends only on the entity
 * Guid.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Entities;
using FeatureManager = Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls
{
    public class EntityItem : DependencyObject, INotifyPropertyChanged, IEntityItem, IEquatable<EntityItem>
    {
        #region Constructors

        /// <summary>
        /// Throws when proxy is null. A Guid that matches no entity is accepted: the entity stays
        /// null, Name falls back to DefaultName, and the icon is small by default.
        /// </summary>
        public EntityItem(IDatastoreProxy proxy, Guid entity)
        {
            if (proxy == null)
            {
                throw new ArgumentNullException();
            }

            Initialize(proxy, entity);
        }

        /// <summary>
        /// The size is only read when the icon is built, which happens lazily after construction,
        /// so setting it before Initialize is enough.
        /// </summary>
        public EntityItem(IDatastoreProxy proxy, Guid entity, ImageSize imageSize)
        {
            if (proxy == null)
            {
                throw new ArgumentNullException();
            }

            m_iconSize = imageSize;

            Initialize(proxy, entity);
        }

        /// <summary>
        /// Only the Guid of boEntity is used, and the entity is fetched again through the proxy's
        /// entity manager rather than stored directly.
        /// </summary>
        public EntityItem(IDatastoreProxy proxy, IBOEntity boEntity)
        {
            if (proxy == null || boEntity == null)
            {
                throw new ArgumentNullException();
            }

            Initialize(proxy, boEntity.EntityGuid);
        }

        /// <summary>
        /// Leaves proxy and entity unset, so unless a subclass fills the fields, UpdateIcon yields
        /// a null Icon and RetrieveName returns the default name.
        /// </summary>
        protected EntityItem()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read only by RetrieveName when no entity was found, so a new value shows up in Name only
        /// after UpdateStatus runs again.
        /// </summary>
        public string DefaultName
        {
            get { return m_defaultName; }
            set { m_defaultName = value; }
        }

        public IBOEntity Entity
        {
            get { return m_boEntity; }
        }

        public virtual Guid Guid
        {
            get { return m_entityIdentifier; }
            private set { m_entityIdentifier = value; }
        }

        public bool HasWarnings
        {
            get { return (bool)GetValue(HasWarningsProperty); }
            internal set { SetValue(HasWarningsProperty, value); }
        }

        /// <summary>
        /// A null m_icon means not built, so if UpdateIcon produces null (no proxy, or a missing or
        /// deleted entity), every read calls UpdateIcon again.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                if (!IsIconBuilt)
                {
                    UpdateIcon();
                }

                return m_icon;
            }

            // Icon is a plain field rather than a dependency property, so the change has to be
            // announced through PropertyChanged.
            protected set
            {
                if (value != m_icon)
                {
                    m_icon = value;
                    OnPropertyChanged("Icon");
                }
            }
        }

        /// <summary>
        /// The flags below are read-only dependency properties written through private keys, so
        /// only this class and its assembly can change them.
        /// </summary>
        public bool IsFederated
        {
            get { return (bool)GetValue(IsFederatedPropertyKey.DependencyProperty); }
            internal set { SetValue(IsFederatedPropertyKey, value); }
        }

        public bool IsOffline
        {
            get { return (bool)GetValue(IsOfflinePropertyKey.DependencyProperty); }
            internal set { SetValue(IsOfflinePropertyKey, value); }
        }

        public bool IsSynchronizing
        {
            get { return (bool)GetValue(IsSynchronizingPropertyKey.DependencyProperty); }
            internal set { SetValue(IsSynchronizingPropertyKey, value); }
        }

        public virtual int? LogicalId
        {
            get { return (int?)GetValue(LogicalIdPropertyKey.DependencyProperty); }
            set { SetValue(LogicalIdPropertyKey, value); }
        }

        /// <summary>
        /// NameProperty exposes the read-only key's property so bindings can read Name, while
        /// writes go through NamePropertyKey.
        /// </summary>
        public virtual string Name
        {
            get { return (string)GetValue(NameProperty); }
            protected internal set { SetValue(NamePropertyKey, value); }
        }

        public bool ShowStatus
        {
            get { return (bool)GetValue(ShowStatusProperty); }
            set { SetValue(ShowStatusProperty, value); }
        }

        public virtual EntityType Type
        {
            get { return (EntityType)GetValue(TypePropertyKey.DependencyProperty); }
            private set { SetValue(TypePropertyKey, value); }
        }

        public string TypeName
        {
            get { return (string)GetValue(TypeNamePropertyKey.DependencyProperty); }
            private set { SetValue(TypeNamePropertyKey, value); }
        }

        protected bool IsIconBuilt { get { return m_icon != null; } }

        protected IDatastoreProxy Proxy
        {
            get { return m_proxy; }
        }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Defaults to true; switching it to false resets every status overlay in
        /// OnShowStatusChanged.
        /// </summary>
        public static readonly DependencyProperty ShowStatusProperty =
            DependencyProperty.Register("ShowStatus", typeof(bool), typeof(EntityItem),
            new PropertyMetadata(true, OnPropertyShowStatusChanged));

        public static readonly DependencyProperty HasWarningsProperty =
            DependencyProperty.Register("HasWarnings", typeof(bool), typeof(EntityItem),
            new PropertyMetadata(false, OnPropertyHasWarningsChanged));

        private static readonly DependencyPropertyKey IsFederatedPropertyKey =
            DependencyProperty.RegisterReadOnly("IsFederated", typeof(bool), typeof(EntityItem),
            new PropertyMetadata(false, OnPropertyIsFederatedChanged));

        /// <summary>
        /// No default is given, so the default is false, the default for bool.
        /// </summary>
        private static readonly DependencyPropertyKey IsOfflinePropertyKey =
            DependencyProperty.RegisterReadOnly("IsOffline", typeof(bool), typeof(EntityItem),
            new PropertyMetadata(OnPropertyIsOfflineChanged));

        private static readonly DependencyPropertyKey IsSynchronizingPropertyKey =
            DependencyProperty.RegisterReadOnly("IsSynchronizing", typeof(bool), typeof(EntityItem),
            new PropertyMetadata(false, OnPropertyIsSynchronizingChanged));

        /// <summary>
        /// Defaults to null, which UpdateStatus also uses for UnknownSource entities.
        /// </summary>
        private static readonly DependencyPropertyKey LogicalIdPropertyKey =
            DependencyProperty.RegisterReadOnly("LogicalId", typeof(int?), typeof(EntityItem),
            new PropertyMetadata());

        private static readonly DependencyPropertyKey NamePropertyKey =
            DependencyProperty.RegisterReadOnly("Name", typeof(string), typeof(EntityItem),
            new PropertyMetadata(OnPropertyNameChanged));

        public static readonly DependencyProperty NameProperty = NamePropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey TypeNamePropertyKey =
            DependencyProperty.RegisterReadOnly("TypeName", typeof(string), typeof(EntityItem),
            new PropertyMetadata());

        /// <summary>
        /// No default is given, so the default is the default value of EntityType until Initialize
        /// finds an entity.
        /// </summary>
        private static readonly DependencyPropertyKey TypePropertyKey =
            DependencyProperty.RegisterReadOnly("Type", typeof(EntityType), typeof(EntityItem),
            new PropertyMetadata());

        /// <summary>
        /// WPF calls these callbacks only when the stored value actually changes. Each one casts
        /// the sender and forwards to the instance's virtual hook.
        /// </summary>
        private static void OnPropertyHasWarningsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntityItem item = d as EntityItem;

            if (item != null)
            {
                item.OnHasWarningsChanged();
            }
        }

        private static void OnPropertyIsFederatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntityItem item = d as EntityItem;

            if (item != null)
            {
                item.OnIsFederatedChanged();
            }
        }

        private static void OnPropertyIsOfflineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntityItem item = d as EntityItem;

            if (item != null)
            {
                item.OnIsOfflineChanged();
            }
        }

        private static void OnPropertyIsSynchronizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntityItem item = d as EntityItem;

            if (item != null)
            {
                item.OnIsSynchronizingChanged();
            }
        }

        private static void OnPropertyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntityItem item = d as EntityItem;

            if (item != null)
            {
                item.OnNameChanged();
            }
        }

        private static void OnPropertyShowStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntityItem item = d as EntityItem;

            if (item != null)
            {
                item.OnShowStatusChanged();
            }
        }
        #endregion

        #region Methods

        // Called on particular updates in the database
        protected virtual void OnInvalidated(ValidFlags flags)
        {
            // Process status

            if (flags.HasFlag(ValidFlags.Status) && m_boEntity != null)
            {
                // Offline is the negation of Running, and warnings hold only while RunningState is
                // exactly Warning.
                IsOffline = !m_boEntity.Running;
                HasWarnings = m_boEntity.RunningState == RunningState.Warning;
            }

            // Process icons

            if ((flags.HasFlag(ValidFlags.SynchronizationStatus) || flags.HasFlag(ValidFlags.StateDescriptor)) && m_boEntity != null)
            {
                // This check is required to stop undesirable recursion loop.
                // If the IsSynchronizing status is the same as the entity item synchronization status, we can refresh the icon.
                // If it is different, changing the value will call OnIsSynchronizingChanged, which will update the icon.
                if (IsSynchronizing == m_boEntity.IsSynchronizing)
                {
                    // Setting an unchanged value would fire no callback, so the icon is rebuilt
                    // directly here. Either way exactly one rebuild happens: if the flag stays
                    // true, it is rebuilt here; if it goes from false to true, it is rebuilt
                    // through OnIsSynchronizingChanged.
                    UpdateIcon();
                }
                else
                {
                    IsSynchronizing = m_boEntity.IsSynchronizing;
                }
            }

            // m_customIcon holds the custom icon id seen at the last build, so the icon is rebuilt
            // only when that id differs.
            if (flags.HasFlag(ValidFlags.CustomIcon) && m_boEntity != null && m_boEntity.CustomIcon != m_customIcon)
            {
                UpdateIcon();
            }
        }

        // Override these to customize visual
        protected virtual void OnHasWarningsChanged()
        {
        }

        protected virtual void OnIsFederatedChanged()
        {
        }

        protected virtual void OnIsOfflineChanged()
        {
        }

        /// <summary>
        /// The only hook with a default behavior. An override that skips the base call loses the
        /// icon rebuild that OnInvalidated relies on when the flag changes.
        /// </summary>
        protected virtual void OnIsSynchronizingChanged()
        {
            UpdateIcon();
        }

        protected virtual void OnNameChanged()
        {
        }

        /// <summary>
        /// Used only for plain properties such as Icon, since dependency properties notify through
        /// WPF.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnShowStatusChanged()
        {
            // When this flag is false, we disable all status overlays
            if (!ShowStatus)
            {
                // These are set to false rather than cleared. UpdateStatus does not read
                // ShowStatus, so a later call sets them again from the entity.
                IsOffline = false;
                IsFederated = false;
                IsSynchronizing = false;
                HasWarnings = false;
            }
            // Rebuilding only an icon that already exists keeps loading lazy. ShowStatus is passed
            // to the image lookup, so the overlays change with it.
            if (IsIconBuilt)
            {
                UpdateIcon();
            }
        }

        /// <summary>
        /// Compares Guids only, so two items for the same entity are equal even with different
        /// proxies or icon sizes.
        /// </summary>
        public bool Equals(EntityItem other)
        {
            if (other == null)
            {
                return false;
            }
            return Guid.Equals(other.Guid);
        }

        // Invalidates
        public void RaiseInvalidated(ValidFlags flags)
        {
            // Public entry point that runs the virtual invalidation handling with the flags it is
            // given.
            OnInvalidated(flags);
        }

        // Update the icon visual of the entity.
        public virtual void Update()
        {
            // The status is refreshed before the icon, so the icon is built after the name and
            // flags are current.
            UpdateStatus();
            UpdateIcon();
        }

        public virtual void UpdateIcon()
        {
            // No proxy, or a missing or deleted entity, gives a null Icon, which also leaves
            // IsIconBuilt false.
            if (m_proxy != null && m_boEntity != null && m_boEntity.Deleted == false)
            {
                // The custom icon id is recorded before the lookup, so OnInvalidated compares
                // against the icon being built now.
                m_customIcon = m_boEntity.CustomIcon;
                if (m_iconSize == ImageSize.Large)
                {
                    Icon = EntityImage.GetLargeImage(m_proxy, m_entityIdentifier, ShowStatus);
                }
                else
                {
                    // Here, we still show the access control role icon (area icon) if the access control feature is not available.
                    if (m_boEntity is IBOArea)
                    {
                        // Only for small icons of areas: when this feature id is not available and
                        // the area is not federated, AccessControlSupport is switched off on the
                        // entity object itself before the image lookup. Large icons skip this.
                        if (!FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable("3b68e4de-4e4e-406f-9212-41f340717a6a")
                            && !m_boEntity.IsFederated)
                        {
                            ((IBOArea)m_boEntity).AccessControlSupport = false;
                        }
                    }

                    Icon = EntityImage.GetSmallImage(m_proxy, m_entityIdentifier, ShowStatus);
                }
            }
            else
            {
                Icon = null;
            }
        }

        // Update the status information of the entity.
        public virtual void UpdateStatus()
        {
            // Update name

            Name = RetrieveName();

            // Update status

            if (m_boEntity != null && m_boEntity.Deleted == false)
            {
                // Entities of type UnknownSource get no logical number. For example, a camera with
                // LogicalID 12 shows 12, while an unknown source shows null.
                LogicalId = m_boEntity.Type != EntityType.UnknownSource
                    ? m_boEntity.LogicalID
                    : default(int?);
                IsOffline = !m_boEntity.Running;
                // The federated overlay follows the entity's Synchronised flag.
                IsFederated = m_boEntity.Synchronised;
                HasWarnings = m_boEntity.RunningState == RunningState.Warning;
            }
            else
            {
                // ClearValue restores the defaults of null and false. IsSynchronizing is left as
                // is, and Name was still taken from the entity even when it is deleted.
                ClearValue(LogicalIdPropertyKey);
                ClearValue(IsOfflinePropertyKey);
                ClearValue(IsFederatedPropertyKey);
                ClearValue(HasWarningsProperty);
            }
        }
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Methods

        private void Initialize(IDatastoreProxy proxy, Guid entity)
        {
            m_proxy = proxy;
            // Returns null for an unknown Guid, and in that case Type keeps its default value.
            m_boEntity = m_proxy.EntityManager.GetEntity<IBOEntity>(entity);
            Guid = entity;

            // This runs inside the constructor, before Type is set, so hooks such as OnNameChanged
            // run before any derived constructor body and see the default Type.
            UpdateStatus();

            if (m_boEntity != null)
            {
                Type = m_boEntity.Type;
            }
        }

        /// <summary>
        /// Picks the entity name, or DefaultName when there is no entity. An agent configuration
        /// shows the name of the role it points to, for example the role's name rather than the
        /// agent's, and keeps its own name when that role is not found.
        /// </summary>
        protected virtual string RetrieveName()
        {
            string name = m_defaultName;

            if (m_boEntity != null)
            {
                name = m_boEntity.Name;
                if (m_boEntity.Type == EntityType.AgentConfiguration)
                {
                    // The cast requires every AgentConfiguration entity to implement IBOAgent;
                    // otherwise it throws InvalidCastException.
                    IBOAgent agent = (IBOAgent)m_boEntity;
                    IBOEntity role = m_proxy.EntityManager.GetEntity<IBOEntity>(agent.RoleId);

                    if (role != null)
                    {
                        name = role.Name;
                    }
                }
            }

            return name;
        }

        #endregion

        #region Fields

        // The BO entity
        protected IBOEntity m_boEntity;

        // Unique identifier
        protected Guid m_entityIdentifier;

        // The entity icon

        protected ImageSource m_icon;

        // The IDP instance
        protected IDatastoreProxy m_proxy;

        // The icon size
        protected ImageSize m_iconSize = ImageSize.Small;

        // Default name of the entity if none is found
        protected string m_defaultName = Sentinel.Resources.TLanguage.GetString(1745);

        // Id of current icon, to detect if custom icon changed.
        protected Guid m_customIcon = Guid.Empty;

        #endregion
    }
}
