/*
 * Turns the caller's session DataRows into SessionViolationDlgRow objects, each a DependencyObject
 * whose properties the dialog's markup can bind to, then derives the confirmation text from how
 * many rows there are. Each row is converted through SafeCast, so a missing column or a value of
 * another type leaves that property at its default instead of throwing. Initialize passes the
 * workspace on to the EntityToNameConverter resource. The OK button sends the enforcement action,
 * marks the dialog as confirmed and closes it. LaunchAction resolves a routable action's recipient
 * entity and hands the action to the workspace action service.
 */
using Lantedor.Collections.Generic;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Workspace;
using Lantedor.Workspace.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;

namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Interaction logic for EnforceViolationConfirmationDlg.xaml
    /// </summary>
    public partial class EnforceViolationConfirmationDlg : WorkspaceWindow
    {
        /// <summary>
        /// Filled once in the constructor with one SessionViolationDlgRow per input DataRow; the
        /// setter is private, so only this class can assign it.
        /// </summary>
        public ObservableCollection<SessionViolationDlgRow> SessionList { get; private set; }

        /// <summary>
        /// We use the param because that's what the caller has and that's what we use
        /// to check for modifications in the UI.
        /// </summary>
        /// <param name="sessionRows"></param>
        public EnforceViolationConfirmationDlg(IEnumerable<DataRow> sessionRows)
        {
            // A null sequence throws here, before any row is built or the markup is loaded.
            if (sessionRows == null)
            {
                throw new NullReferenceException("sessionRows");
            }
            SessionList = new ObservableCollection<SessionViolationDlgRow>();
            SessionList.AddRange(sessionRows.Select(row => new SessionViolationDlgRow(row)));
            // The setter raises no change notification, so the message is computed before
            // InitializeComponent loads the markup. An empty input gives a count of 0 and
            // therefore the single-session text.
            ConfirmationMessage = GetConfirmationMessage(SessionList.Count);


            InitializeComponent();
        }

        /// <summary>
        /// A fixed value, independent of how many sessions were picked or what their violation
        /// reasons are.
        /// </summary>
        public ActionType ActionType => ActionType.AddViolation;
        public string ConfirmationMessage { get; private set; }

        private void OnButtonOkClick(object sender, EventArgs e)
        {
            // The action is sent before DialogResult is set, so a caller of ShowDialog sees true
            // only after the send call has returned without throwing.
            SendAction<EnforceInLotViolationAction>();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// base.Initialize runs first, then the workspace is forwarded to the EntityToNameConverter
        /// resource; the as-cast and null-conditional call skip it when the resource is absent or
        /// of another type.
        /// </summary>
        public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);

            (Resources["EntityToNameConverter"] as WorkspaceConverter)?.Initialize(Workspace);
        }

        /// <summary>
        /// Counts above one use a format string with the count inserted, so 3 sessions fill its
        /// placeholder with 3. A count of 1, 0 or less gets a fixed text with no number.
        /// </summary>
        private static string GetConfirmationMessage(int numberOfViolations)
        {
            if (numberOfViolations > 1)
            {
                return string.Format(TLanguage.GetString(13555), numberOfViolations);
            }

            return TLanguage.GetString(14279);
        }

        /// <summary>
        /// Builds an action of type <typeparamref name="T"/> for each session of the dialog, sent to the session's parking
        /// zone, and launches it.
        /// </summary>
        private void SendAction<T>() where T : RoutableAction
        {
            foreach (var session in SessionList)
            {
                if (ActionBuilder.Build(ActionType) is T action)
                {
                    action.Recipient = session.ParkingZoneId;
                    if (action is EnforceInLotViolationAction violation)
                    {
                        violation.SessionId = session.SessionId;
                        violation.ViolationReason = session.ViolationReason;
                    }
                    LaunchAction(action);
                }
            }
        }

        private void LaunchAction(RoutableAction action)
        {
            // If either the proxy or the action service is missing, the action is dropped silently
            // and no error reaches the user.
            var actionSvc = ((IWorkspace)Workspace)
                .Services.Get<IActionService>();

            if (Proxy == null || actionSvc == null)
            {
                return;
            }

            // The recipient id is resolved to an entity. If it can't be found the action is
            // dropped, because the external system below is read from that entity's owners.
            var recipientEntity = Workspace.Proxy.EntityManager
                .GetEntity<IBOEntity>(action.Recipient);

            if (recipientEntity == null)
            {
                return;
            }
            // Tags the action with the master role of the recipient's owners before it is handed
            // to the action service.
            action.ExternalSystem = recipientEntity.Owners.MasterRole;

            actionSvc.LaunchAction(action);
        }
    }

    /// <summary>
    /// Used to hold the requested information about a session. Note that this is not a huge list of properties
    /// but will continue to grow in time (ie. similar to nested detail).
    /// This should contain values that the user is likely to modify. If we add values here that are not part
    /// of the displayed data grid, we risk getting error messages (ie. missing column).
    /// Note that this class cannot be private because it us used by the EnforceViolationConfirmationDlg.xaml.
    /// </summary>
    public class SessionViolationDlgRow : DependencyObject
    {
        #region ParkingZoneIdProperty

        /// <summary>
        /// Identifies the ParkingZoneIdProperty dependency property
        /// </summary>
        public static readonly DependencyProperty ParkingZoneIdProperty =
            DependencyProperty.Register("ParkingZoneId", typeof(Guid),
                typeof(SessionViolationDlgRow), null);

        /// <summary>
        /// Registered with no metadata, so an unset zone reads as Guid.Empty; the properties below
        /// likewise default to null, the enum's zero value or TimeSpan.Zero.
        /// </summary>
        public Guid ParkingZoneId
        {
            get { return (Guid)GetValue(ParkingZoneIdProperty); }
            set { SetValue(ParkingZoneIdProperty, value); }
        }

        #endregion ParkingZoneIdProperty

        #region PlateNumberProperty

        /// <summary>
        /// Identifies the PlateNumberProperty dependency property
        /// </summary>
        public static readonly DependencyProperty PlateNumberProperty =
            DependencyProperty.Register("PlateNumber", typeof(string),
                typeof(SessionViolationDlgRow), null);

        /// <summary>
        /// Holds the entrance read when present, otherwise the exit read, as chosen by the DataRow
        /// constructor.
        /// </summary>
        public string PlateNumber
        {
            get { return (string)GetValue(PlateNumberProperty); }
            set { SetValue(PlateNumberProperty, value); }
        }

        #endregion PlateNumberProperty

        #region SessionIdProperty

        /// <summary>
        /// Identifies the SessionIdProperty dependency property
        /// </summary>
        public static readonly DependencyProperty SessionIdProperty =
            DependencyProperty.Register("SessionId", typeof(Guid),
                typeof(SessionViolationDlgRow), null);

        public Guid SessionId
        {
            get { return (Guid)GetValue(SessionIdProperty); }
            set { SetValue(SessionIdProperty, value); }
        }

        #endregion SessionIdProperty

        #region ViolationReasonProperty

        /// <summary>
        /// Identifies the ViolationReasonProperty dependency property
        /// </summary>
        public static readonly DependencyProperty ViolationReasonProperty =
            DependencyProperty.Register("ViolationReason", typeof(ParkingSessionEventSubType),
                typeof(SessionViolationDlgRow), null);

        /// <summary>
        /// Filled from an int column cast to the enum, so a missing column yields the enum's zero
        /// value whether or not that value names a member.
        /// </summary>
        public ParkingSessionEventSubType ViolationReason
        {
            get { return (ParkingSessionEventSubType)GetValue(ViolationReasonProperty); }
            set { SetValue(ViolationReasonProperty, value); }
        }

        #endregion ViolationReasonProperty

        #region ViolationDurationProperty

        /// <summary>
        /// Identifies the ViolationDurationProperty dependency property
        /// </summary>
        public static readonly DependencyProperty ViolationDurationProperty =
            DependencyProperty.Register("ViolationDuration", typeof(TimeSpan),
                typeof(SessionViolationDlgRow), null);

        public TimeSpan ViolationDuration
        {
            get { return (TimeSpan)GetValue(ViolationDurationProperty); }
            set { SetValue(ViolationDurationProperty, value); }
        }

        #endregion ViolationDurationProperty

        /// <summary>
        /// Leaves every property at its registered default.
        /// </summary>
        public SessionViolationDlgRow()
        {
        }

        public SessionViolationDlgRow(DataRow row)
        {
            // Each column goes through SafeCast, so one missing or mistyped column blanks only its
            // own property and the row is still built.
            SessionId = SafeCast<Guid>(row, "ParkingSessionsId");
            ParkingZoneId = SafeCast<Guid>(row, "ParkingZone");
            ViolationReason = (ParkingSessionEventSubType)SafeCast<int>(row, "ParkingSessionStateReason");
            ViolationDuration = SafeCast<TimeSpan>(row, "ParkingSessionViolationDuration");

            //Always use Entrance read even if its null
            string userPlateEntrance = SafeCast<string>(row, "ParkingSessionEntranceRead");
            // An entrance read that is null or empty falls back to the exit read; if that is also
            // missing or not a string, PlateNumber ends up null.
            PlateNumber = string.IsNullOrEmpty(userPlateEntrance) ?
                SafeCast<string>(row, "ParkingSessionExitPlateRead") : userPlateEntrance;
        }

        /// <summary>
        /// Convenience method to avoid crashes related to a missing expected column or in a bad cast.
        /// Returns default(T) in those cases.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private static T SafeCast<T>(DataRow row, string columnName)
        {
            // DBNull.Value never passes the is T test, so a database null also returns default(T);
            // for example, a DBNull duration becomes TimeSpan.Zero. The test matches the exact
            // boxed type, so a long stored where int is requested also gives default.
            if (!(row.Table.Columns.Contains(columnName) && row[columnName] is T))
            {
                return default(T);
            }

            // The unboxing cast cannot fail here because the is T test above has just passed.
            return (T)row[columnName];
        }
    }
}
