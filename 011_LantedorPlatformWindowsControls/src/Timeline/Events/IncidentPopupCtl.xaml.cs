/*
 * Popup body for an incident marker: it shows the incident's title, or its notes when there is no
 * title, plus its local time, and has a button that opens the incident dialog. Initialize stores
 * the workspace and event, picks the button icon from the user's ModifyIncidents privilege and
 * fills the text through Update. The edit click reloads the incident from the workspace proxy and
 * shows the dialog modally. It then pushes the result back into the event and calls Update again,
 * so the popup reflects the edit without being rebuilt.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Incidents;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Sentinel.Resources;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Utils;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    /// <summary>
    /// Interaction logic for IncidentPopupCtl.xaml
    /// </summary>
    public partial class IncidentPopupCtl : UserControl
    {
        #region Properties

        #region Message Property

        /// <summary>
        /// Dependency property for <see cref="Message"/>
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(IncidentPopupCtl));

        #endregion

        #region Timestamp Property

        /// <summary>
        /// Dependency property for <see cref="Timestamp"/>
        /// </summary>
        public static readonly DependencyProperty TimestampProperty =
            DependencyProperty.Register("Timestamp", typeof(string), typeof(IncidentPopupCtl));

        #endregion

        #region Event Property

        public IncidentEvent Event { get; private set; }

        public string Message
        {
            get
            {
                return (string)GetValue(MessageProperty);
            }
            set
            {
                SetValue(MessageProperty, value);
            }
        }

        public string Timestamp
        {
            get
            {
                return (string)GetValue(TimestampProperty);
            }
            set
            {
                SetValue(TimestampProperty, value);
            }
        }

        #endregion

        #endregion

        #region Members

        /// <summary>
        /// Both fields are set by Initialize and read by Update and the click handler, so
        /// Initialize must run before either of them.
        /// </summary>
        private IWorkspace m_workspace;
        private IncidentEvent m_event;

        #endregion

        #region Methods

        #region Constructor

        public IncidentPopupCtl()
        {
            InitializeComponent();
        }

        #endregion

        public void Initialize(IWorkspace workspace, IncidentEvent playbackEvent)
        {
            m_workspace = workspace;
            m_event = playbackEvent;

            // Only the icon depends on the privilege: Edit with it, Info without. The click
            // handler opens the dialog in both cases.
            m_buttonEdit.IconSource = ImageProvider.GetImageSource(workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.ModifyIncidents) ? Images.LargeImage.Edit : Images.LargeImage.Info);

            Update();
        }

        public void Update()
        {
            // ToLocalTime uses the machine's time zone, not a camera's; an EventTime whose Kind is
            // already Local is returned unchanged.
            DateTime tsEvent = m_event.EventTime.ToLocalTime();
            string stmsgts = tsEvent.ToShortTimeStringEx(CultureInfo.CurrentCulture);

            string stmsg = m_event.Title;
            // The title wins. Notes are the fallback, with trailing carriage returns and line
            // feeds stripped, so notes ending in a line break show without it. TrimEnd is called
            // directly, so Notes must not be null when Title is empty.
            if (string.IsNullOrEmpty(stmsg))
            {
                string notes = m_event.Notes;
                stmsg = notes.TrimEnd('\r', '\n');
            }
            Message = stmsg;
            // Wraps the time in parentheses, so a formatted time of 3:45 PM becomes (3:45 PM).
            Timestamp = string.Format("({0})", stmsgts);
        }

        #endregion

        #region Event Handlers


        /// <summary>
        /// Called when the edit button is clicked
        /// </summary>
        private void OnButtonEditClick(object sender, RoutedEventArgs e)
        {
            var incident = m_workspace.Proxy.IncidentManager.GetIncident(m_event.Id);
            // If the proxy returns no incident for this Id, the click does nothing.
            if (incident != null)
            {
                using (var dlg = new CreateIncidentDlg())
                {
                    // Making the active monitor's window the owner keeps the dialog above that
                    // window; the using block disposes the dialog once ShowDialog returns.
                    dlg.Owner = m_workspace.ActiveMonitor.Window;
                    dlg.ShowInTaskbar = false;
                    dlg.IsMandatory = false;
                    dlg.Initialize(m_workspace, incident);
                    dlg.ShowDialog();
                }
                // Order matters: the event is first refreshed from the same incident object the
                // dialog was given, then Update rereads the event's title, notes and time.
                m_event.Update(incident);
                Update();
            }
        }

        #endregion
    }
}
