namespace Lantedor.Synergis.Windows.Data
{
    #region Using Directives

    using System.Windows.Input;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Windows.Data;

    #endregion

    /// <summary>
    /// Encapsulates the commands that are used within Synergis.Components.
    /// </summary>
    public static class SynergisCommands
    {
        #region Public Static Classes

        public static class General
        {
            static General()
            {
                SynergisCommands.General.Connect = new RoutedUICommand(TLanguage.GetString(6882), "Connect", typeof(General));
                SynergisCommands.General.Connect.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Alt));

                SynergisCommands.General.Disconnect = new RoutedUICommand(TLanguage.GetString(6883), "Disconnect", typeof(General));
                SynergisCommands.General.Disconnect.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Alt));

                SynergisCommands.General.DisplayControl = new RoutedUICommand("Display a control", "DisplayControl", typeof(General));
                SynergisCommands.General.Add = new RoutedUICommand("Add an item", "Add", typeof(General));
                SynergisCommands.General.Edit = new RoutedUICommand("Edit an item", "Edit", typeof(General));
                SynergisCommands.General.MoveUp = new RoutedUICommand("Move up an item", "MoveUp", typeof(General));
                SynergisCommands.General.MoveDown = new RoutedUICommand("Move down an item", "MoveDown", typeof(General));
            }

            public static RoutedUICommand Connect { get; private set; }
            public static RoutedUICommand Disconnect { get; private set; }
            public static RoutedUICommand DisplayControl { get; private set; }
            public static RoutedUICommand Add { get; private set; }
            public static RoutedUICommand Edit { get; private set; }
            public static RoutedUICommand MoveUp { get; private set; }
            public static RoutedUICommand MoveDown { get; private set; }

        }
        /// <summary>
        /// Encapsulates the commands that are used on doors.
        /// </summary>
        public static class Door
        {
            static Door()
            {
                OverrideSchedule = new RoutedUICommand(TLanguage.GetString(2633), "OverrideSchedule", typeof(Door));
                ForgiveAntipassback = new RoutedUICommand(TLanguage.GetString(1255), "ForgiveAntipassback", typeof(Door));
            }

            #region Public Properties

            /// <summary>
            /// Gets the override schedule command.
            /// </summary>
            /// <value>The override schedule command.</value>
            public static RoutedUICommand OverrideSchedule { get; private set; }

            /// <summary>
            /// Gets the forgive antipassback command.
            /// </summary>
            /// <value>The forgive antipassback command.</value>
            public static RoutedUICommand ForgiveAntipassback { get; private set; }

            #endregion

        }

        /// <summary>
        /// Security Desk related commands.
        /// </summary>
        public static class SecurityDesk
        {
            #region Static Constructor
            /// <summary>
            /// Initializes static members of the <see cref="SecurityDesk" /> class.
            /// </summary>
            static SecurityDesk()
            {
                SecurityDesk.LaunchAction = new RoutedUICommand("Launch action", "LaunchAction", typeof(SecurityDesk));
                SecurityDesk.LaunchActions = new RoutedUICommand("Launch actions", "LaunchActions", typeof(SecurityDesk));
                SecurityDesk.EditIncident = new RoutedUICommand("Edit incident", "EditIncident", typeof(SecurityDesk));
                SecurityDesk.ClearEventList = new RoutedUICommand(global::Lantedor.Sentinel.Resources.TLanguage.GetString(595), "ClearEventList", typeof(SecurityDesk));
                SecurityDesk.PrintPaperBadge = new RoutedUICommand("Print paper badge", "PrintPaperBadge", typeof(SecurityDesk));
            }

            #endregion

            #region Public properties
            /// <summary>
            /// Gets the launch action command.
            /// </summary>
            /// <value>The launch action.</value>
            public static RoutedUICommand LaunchAction { get; private set; }

            /// <summary>
            /// Gets the launch actions command.
            /// </summary>
            /// <value>The launch actions.</value>
            public static RoutedUICommand LaunchActions { get; private set; }

            /// <summary>
            /// Gets the edit incident command.
            /// </summary>
            /// <value>The edit incident.</value>
            public static RoutedUICommand EditIncident { get; private set; }

            /// <summary>
            /// Gets the ClearEventList command.
            /// </summary>
            public static RoutedUICommand ClearEventList { get; private set; }

            /// <summary>
            /// Gets the PrintBadge command
            /// </summary>
            /// <value>The PrintPaperBadge</value>
            public static RoutedUICommand PrintPaperBadge { get; private set; }

            #endregion

        } 
        #endregion
    }
}
