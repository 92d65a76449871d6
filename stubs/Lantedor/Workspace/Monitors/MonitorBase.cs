// Stand-in for the workspace host's monitor base (the host framework is not here; WPF, which does not run under Mono):
// one screen of the workspace, with its window and its pages (their list tells of the pages closed); a change of the
// active page tells the pages.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Interfaces.Monitors.Notifications;
using Lantedor.Workspace.Monitors.Notifications;
using Lantedor.Workspace.Pages;

namespace Lantedor.Workspace.Monitors
{
    public abstract class MonitorBase : DependencyObject, IMonitor, IDisposable
    {
        public static readonly DependencyProperty ActivePageProperty =
            DependencyProperty.Register("ActivePage", typeof(IPage), typeof(MonitorBase), new PropertyMetadata(null));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(MonitorBase), new PropertyMetadata(false));

        static int s_nextUniqueId;

        /// <summary>
        /// Set while all the pages are closed, so that the active page changes are told once, at the end.
        /// </summary>
        protected bool m_cleaningPages;

        protected MonitorBase()
        {
            UniqueId = ++s_nextUniqueId;
            Pages = new PageCollection(this);
        }

        public IWorkspace Workspace { get; private set; }

        public int UniqueId { get; }

        public int LogicalId { get; set; }

        public bool IsDefault => UniqueId == 1;

        public bool IsDirty { get; set; }

        public bool IsLoadingPages { get; protected set; }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public Rect Rect => Window == null ? Rect.Empty : new Rect(Window.Left, Window.Top, Window.Width, Window.Height);

        public Window Window { get; protected set; }

        public PageCollection Pages { get; }

        public ObservableCollection<ISlidingNotification> SlidingNotifications { get; } = new ObservableCollection<ISlidingNotification>();

        public INotificationTrayCollection NotificationsTray { get; } = new NotificationTrayCollection();

        public Lantedor.Workspace.SharedComponents.SharedComponentCollection SharedComponents { get; } = new Lantedor.Workspace.SharedComponents.SharedComponentCollection();

        public event EventHandler<ActivePageChangedEventArgs> ActivePageChanged;

        public IPage ActivePage
        {
            get { return (IPage)GetValue(ActivePageProperty); }
            set
            {
                IPage oldPage = ActivePage;
                if (oldPage != value)
                {
                    SetValue(ActivePageProperty, value);
                    if (!m_cleaningPages)
                    {
                        OnActivePageChanged(oldPage, value);
                        ActivePageChanged?.Invoke(this, new ActivePageChangedEventArgs(oldPage, value));
                    }
                }
            }
        }

        object IMonitor.Context => (this as Lantedor.Epsilon.Common.Interfaces.Monitors.IMonitor)?.Context;

        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Closes all the pages of the monitor.
        /// </summary>
        public virtual void CleanupPages()
        {
            Pages.Clear();
            ActivePage = null;
        }

        public virtual void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            command.Evaluate(args);
        }

        public virtual void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            command.Execute(args);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Tells the pages that they stopped and started being the active page of the monitor.
        /// </summary>
        protected virtual void OnActivePageChanged(IPage oldPage, IPage newPage)
        {
            (oldPage as Lantedor.Sentinel.Common.Interfaces.Pages.PageLayoutBase)?.OnDeactivated(this);
            (newPage as Lantedor.Sentinel.Common.Interfaces.Pages.PageLayoutBase)?.OnActivated(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanupPages();
            }
        }
    }
}
