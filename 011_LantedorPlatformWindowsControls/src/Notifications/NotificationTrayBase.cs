/*
 * Base for a tray indicator whose IsVisible value is recomputed from availability, login state,
 * the user's saved per-indicator behavior, notification count and compact mode. Initialize stores
 * the workspace and its proxy and subscribes to workspace initialization and to proxy log-on and
 * log-off. Once the workspace is initialized, the indicator recomputes visibility, listens to the
 * Visuals option's NotificationsTray entry and drops the initialization subscription. Every such
 * event, and each change of NotificationsCount, funnels into RefreshVisibility. Subclasses supply
 * the name, identifier and view and may override the protected hooks; Dispose undoes the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.NotificationTray;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace;
using Lantedor.Workspace.Monitors.Notifications;
using Lantedor.Workspace.Options;

namespace Lantedor.Platform.Windows.Controls.Notifications
{
    /// <summary>
    ///     The base implementation of an <see cref="Lantedor.Epsilon.Common.Interfaces.NotificationTray.INotificationTray" />
    /// </summary>
    public abstract class NotificationTrayBase : DependencyObject, Lantedor.Epsilon.Common.Interfaces.NotificationTray.INotificationTray, Lantedor.Workspace.Monitors.Notifications.INotificationTray, IWorkspaceExtension, IDisposable
    {
        /// <summary>
        ///     Identifies the IsAvailable dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAvailableProperty = DependencyProperty.Register("IsAvailable", typeof(bool), typeof(NotificationTrayBase), new PropertyMetadata(true, OnPropertyIsAvailableChanged, OnPropertyIsAvailableCoerceValue));

        /// <summary>
        ///     Identifies the IsVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(NotificationTrayBase));

        /// <summary>
        ///     Identifies the NotificationsCount dependency property.
        /// </summary>
        public static readonly DependencyProperty NotificationsCountProperty = DependencyProperty.Register("NotificationsCount", typeof(int), typeof(NotificationTrayBase), new PropertyMetadata(0, OnPropertyNotificationsCountChanged));

        /// <summary>
        /// Created lazily by the View getter and disposed in Dispose if it implements IDisposable.
        /// </summary>
        private System.Windows.UIElement m_view;

        /// <summary>
        ///     The notification indicator name.
        /// </summary>
        public abstract String Name { get; }

        /// <summary>
        ///     The notification indicator unique identifier.
        /// </summary>
        public abstract Guid UniqueId { get; }

        /// <summary>
        /// When implemented in the derived class, creates the UI.
        /// </summary>
        /// <returns>The indicator UI.</returns>
        protected abstract UIElement CreateView();

        /// <summary>
        ///     The notification indicator behavior.
        /// </summary>
        public virtual NotificationTrayBehavior Behavior
        {
            get
            {
                // Looks up this indicator's UniqueId in the NotificationsTray dictionary of the
                // Visuals option. Any missing step falls back to DefaultBehavior: an uninitialized
                // workspace, no Visuals option, no dictionary or no entry.
                var workspace = this.Workspace;
                if (workspace != null && workspace.IsInitialized)
                {
                    IOptionsExtension visualsOption = workspace.Options["Visuals"];
                    {
                        if (visualsOption != null)
                        {
                            IDependencyPropertyContainer optionContainer = visualsOption;
                            {
                                // The cast throws if the stored value has another type; a null
                                // value falls through to the default.
                                var notificationTrayOptions = (SerializableDictionary<Guid, NotificationTrayBehavior>)optionContainer["NotificationsTray"];
                                {
                                    NotificationTrayBehavior behavior;
                                    if (notificationTrayOptions != null && notificationTrayOptions.TryGetValue(this.UniqueId, out behavior))
                                    {
                                        return behavior;
                                    }
                                }
                            }
                        }
                    }
                }

                return this.DefaultBehavior;
            }
        }

        /// <summary>
        ///     The notification indicator default behavior.
        /// </summary>
        public virtual NotificationTrayBehavior DefaultBehavior
        {
            // With the base SupportedBehaviors, which include AlwaysVisibleIfNotification, this
            // yields AlwaysVisibleIfNotification. AlwaysVisible is reached only when a subclass
            // narrows the list.
            get
            {
                // Return AlwaysVisibleIfNotification if available
                if (this.SupportedBehaviors.Contains(NotificationTrayBehavior.AlwaysVisibleIfNotification))
                {
                    return NotificationTrayBehavior.AlwaysVisibleIfNotification;
                }

                // Otherwise return AlwaysVisible
                return NotificationTrayBehavior.AlwaysVisible;
            }
        }

        /// <inheritdoc/>
        public virtual bool HasNotifications { get { return NotificationsCount > 0; } }

        /// <summary>
        ///     A flag indicating whether this notification indicator is available.
        /// </summary>
        /// <remarks>
        ///     If this property is false, the notification tray will never be shown.
        ///     i.e. This is useful for notification tray implementer to ensure their
        ///     notification tray can be displayed.
        /// </remarks>
        public bool IsAvailable
        {
            get
            {
                return (bool)this.GetValue(IsAvailableProperty);
            }

            set
            {
                this.SetValue(IsAvailableProperty, value);
            }
        }

        /// <summary>
        ///     A flag indicating whether this notification indicator is visible.
        /// </summary>
        /// <remarks>
        ///     This is a read-only property.
        /// </remarks>
        public bool IsVisible
        {
            get
            {
                return (bool)this.GetValue(IsVisibleProperty);
            }

            // Only this class and subclasses can set it, and RefreshVisibility is the writer here.
            protected set
            {
                this.SetValue(IsVisibleProperty, value);
            }
        }

        /// <summary>
        ///     Gets the number of notifications.
        /// </summary>
        /// <value>The number of notifications.</value>
        public int NotificationsCount
        {
            get
            {
                return (int)this.GetValue(NotificationsCountProperty);
            }

            // Each set that changes the value runs RefreshVisibility through the property
            // callback.
            set
            {
                this.SetValue(NotificationsCountProperty, value);
            }
        }

        /// <summary>
        ///     Gets a flag indicating if the indicator will be visible when the user isn't logged in.
        /// </summary>
        /// <value>A flag indicating if the indicator will be visible when the user isn't logged in.</value>
        public virtual bool ShowIfUserNotLoggedOn { get { return false; } }

        /// <summary>
        ///     Gets a flag indicating if the indicator is available in compact mode.
        /// </summary>
        /// <value>A flag indicating if the indicator is available in compact mode.</value>
        public virtual bool IsAvailableInCompactMode { get { return false; } }

        /// <summary>
        ///     The notification indicator supported behaviors.
        /// </summary>
        public virtual IList<NotificationTrayBehavior> SupportedBehaviors
        {
            get
            {
                // A new list is built on every read, so DefaultBehavior checks a fresh copy each
                // time.
                return new List<NotificationTrayBehavior>
                {
                    NotificationTrayBehavior.VisibleOnNotification,
                    NotificationTrayBehavior.AlwaysVisible,
                    NotificationTrayBehavior.AlwaysVisibleIfNotification
                };
            }
        }

        /// <summary>
        ///     The notification indicator UI.
        /// </summary>
        public UIElement View
        {
            get
            {
                // Created on first access and cached, so later reads return the same element.
                if (this.m_view == null)
                {
                    this.m_view = this.CreateView();
                }

                return this.m_view;
            }
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>The proxy.</value>
        protected IDatastoreProxy Proxy { get; private set; }

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        public virtual void Dispose()
        {
            // Subscriptions are removed before the view is disposed. The field is read directly
            // rather than through View, so a view that was never requested is not created just to
            // be disposed.
            this.UnsubscribeOptions();
            this.UnsubscribeProxy();
            this.UnsubscribeWorkspace();

            var disposable = this.m_view as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }

        /// <summary>
        /// Forwards coercion to the virtual hook only for a boolean base value on this type;
        /// anything else passes through unchanged.
        /// </summary>
        private static object OnPropertyIsAvailableCoerceValue(DependencyObject d, object baseValue)
        {
            var notificationTray = d as NotificationTrayBase;
            if (notificationTray != null && baseValue is bool)
            {
                return notificationTray.OnIsAvailableCoerceValue((bool)baseValue);
            }

            return baseValue;
        }

        private static void OnPropertyIsAvailableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var notificationTray = d as NotificationTrayBase;
            notificationTray?.OnIsAvailableChanged();
        }

        private static void OnPropertyNotificationsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var notificationIndicator = d as NotificationTrayBase;
            notificationIndicator?.OnNotificationsCountChanged();
        }

        /// <summary>
        ///     Handles the notification count changed, automatically refreshing visibility.
        /// </summary>
        protected virtual void OnNotificationsCountChanged()
        {
            this.RefreshVisibility();
        }

        /// <summary>
        /// Called when [workspace initialized].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="InitializedEventArgs"/> instance containing the event data.</param>
        protected void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            // Order matters. Visibility is recomputed now that Behavior can read the options. The
            // options callback is then registered, which dereferences Workspace and is reached
            // only when it is non-null. Finally the handler unsubscribes itself so later
            // Initialized events are not handled again.
            this.RefreshVisibility();
            this.SubscribeOptions();
            this.UnsubscribeWorkspace();

            // Subclass overrides run last, after the base state is set up. e is null when this
            // came from SubscribeWorkspace on an already initialized workspace.
            this.OnWorkspaceInitialized(e);
        }

        /// <summary>
        /// Called when [workspace initialized].
        /// </summary>
        /// <param name="e">The <see cref="InitializedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnWorkspaceInitialized(InitializedEventArgs e)
        {
        }

        private void OnNotificationsTrayOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Raised when the user's saved tray behaviors change, so Behavior may now return a
            // different value.
            this.RefreshVisibility();
        }

        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            // Base visibility is refreshed before the subclass hook runs, so the hook sees the
            // updated IsVisible.
            this.RefreshVisibility();

            this.OnProxyLoggedOff(e);
        }

        /// <summary>
        /// Called when [proxy logged off].
        /// </summary>
        /// <param name="e">The <see cref="LoggedOffEventArgs"/> instance containing the event data.</param>
        protected virtual void OnProxyLoggedOff(LoggedOffEventArgs e)
        {
        }

        private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            // Same order as log-off: refresh first, then the subclass hook.
            this.RefreshVisibility();

            this.OnProxyLoggedOn(e);
        }

        /// <summary>
        /// Called when [proxy logged on].
        /// </summary>
        /// <param name="e">The <see cref="LoggedOnEventArgs"/> instance containing the event data.</param>
        protected virtual void OnProxyLoggedOn(LoggedOnEventArgs e)
        {
        }

        /// <summary>
        ///     Initializes this instance.
        /// </summary>
        /// <param name="workspace">The worspace.</param>
        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            // Only this workspace type is accepted. Any other workspace leaves Workspace and Proxy
            // null and subscribes to nothing, and RefreshVisibility then follows the logged-on
            // rules with DefaultBehavior.
            if (workspace is Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)
            {
                this.Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
                this.Proxy = this.Workspace.Proxy;

                // SubscribeWorkspace may call the initialized handler straight away, so the
                // options callback can be registered before the proxy events are hooked.
                this.SubscribeWorkspace();
                this.SubscribeProxy();
           }
        }

        private void OnIsAvailableChanged()
        {
        }

        /// <summary>
        ///     A subclass can use this method to coerce the <see cref="IsAvailableProperty" />. It is called even if the value is not actually changed.
        /// </summary>
        /// <param name="value">The value original value.</param>
        /// <returns>The new value.</returns>
        /// <remarks>
        ///     If <paramref name="value" /> is <see cref="DependencyProperty.UnsetValue" />, the value is NOT coerced and thus ignored.
        /// </remarks>
        protected virtual bool OnIsAvailableCoerceValue(bool value)
        {
            return value;
        }

        /// <summary>
        ///     Updates the visibility of this indicator based on notification and users' settings.
        /// </summary>
        protected void RefreshVisibility()
        {
            // Precedence: unavailable hides; otherwise a proxy that reports logged off applies the
            // not-logged-on rules; otherwise Behavior decides. Compact mode can still hide the
            // result at the end.
            if (!this.IsAvailable)
            {
                this.IsVisible = false;
            }
            else if (this.Workspace != null && (this.Proxy != null && !this.Proxy.Login.IsLoggedOn))
            {
                // While logged off, nothing shows unless ShowIfUserNotLoggedOn is true, and
                // AlwaysVisibleIfNotification also needs at least one notification. With the base
                // ShowIfUserNotLoggedOn of false, the indicator is hidden whatever the count.
                if (this.Behavior == NotificationTrayBehavior.AlwaysVisibleIfNotification)
                    this.IsVisible = this.ShowIfUserNotLoggedOn && this.HasNotifications;
                else
                    this.IsVisible = this.ShowIfUserNotLoggedOn;
            }
            else
            {
                // Logged on, or with no workspace or proxy to ask: AlwaysVisible shows, and
                // AlwaysVisibleIfNotification shows only while NotificationsCount is above zero (3
                // is visible, 0 is hidden). Every other value, including VisibleOnNotification,
                // hides.
                switch (this.Behavior)
                {
                    case NotificationTrayBehavior.AlwaysVisible:
                        this.IsVisible = true;
                        break;
                    case NotificationTrayBehavior.AlwaysVisibleIfNotification:
                        this.IsVisible = HasNotifications;
                        break;
                    default:
                        this.IsVisible = false;
                        break;
                }
            }

            // Compact mode overrides every earlier result unless the subclass opts in through
            // IsAvailableInCompactMode.
            if (FeatureAvailabilityManager.IsSecurityCenterCompact && !this.IsAvailableInCompactMode)
            {
                this.IsVisible = false;
            }
        }

        private void SubscribeOptions()
        {
            // Called only from the initialized handler, which runs only with a non-null Workspace.
            // The registration keys on the same NotificationsTray entry that Behavior reads.
            IOptionsExtension visuals = this.Workspace.Options["Visuals"];
            {
                if (visuals != null)
                {
                    visuals.RegisterPropertyChangedCallback("NotificationsTray", this.OnNotificationsTrayOptionsChanged);
                }
            }
        }

        private void SubscribeProxy()
        {
            if (this.Proxy != null)
            {
                this.Proxy.LoggedOn += this.OnProxyLoggedOn;
                this.Proxy.LoggedOff += this.OnProxyLoggedOff;
            }
        }

        private void SubscribeWorkspace()
        {
            if (this.Workspace != null)
            {
                // If initialization already happened, the handler runs synchronously with null
                // event args instead of subscribing.
                if (this.Workspace.IsInitialized)
                {
                    this.OnWorkspaceInitialized(this, null);
                }
                else
                {
                    this.Workspace.Initialized += this.OnWorkspaceInitialized;
                }
            }
        }

        private void UnsubscribeOptions()
        {
            if (this.Workspace != null && this.Workspace.Options != null)
            {
                IOptionsExtension visualsOption = this.Workspace.Options["Visuals"];
                {
                    if (visualsOption != null)
                    {
                        // Unregisters the same handler that SubscribeOptions registered; this also
                        // runs if registration never happened.
                        visualsOption.UnregisterPropertyChangedCallback("NotificationsTray", this.OnNotificationsTrayOptionsChanged);
                    }
                }
            }
        }

        private void UnsubscribeProxy()
        {
            if (this.Proxy != null)
            {
                this.Proxy.LoggedOn -= this.OnProxyLoggedOn;
                this.Proxy.LoggedOff -= this.OnProxyLoggedOff;
            }
        }

        private void UnsubscribeWorkspace()
        {
            if (this.Workspace != null)
            {
                // The initialized handler also calls this, so after initialization the removal
                // here finds nothing left to remove.
                this.Workspace.Initialized -= this.OnWorkspaceInitialized;
            }
        }
    }
}
