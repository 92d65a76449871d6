using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Forms;
using Lantedor.Windows.Forms.Controls;

namespace Lantedor.Platform.Windows.Controls.Coverage
{
    /// <summary>
    /// Specific coverage edit form.
    /// </summary>
    public class SpecificCoverageEditForm : StormBorderlessForm
    {
        private System.ComponentModel.IContainer components;
        private StormButton m_btnClose;
        private YearlyCalendar m_oYearlyCalendar;

        /// <summary>
        /// Gets or sets the current year.
        /// </summary>
        /// <value>
        /// The current year.
        /// </value>
        public int CurrentYear
        {
            get { return m_oYearlyCalendar.Year; }
            set { m_oYearlyCalendar.Year = value; }
        }

        /// <summary>
        /// Gets or sets the selected dates.
        /// </summary>
        /// <value>
        /// The selected dates.
        /// </value>
        public Collection<DateTime> SelectedDates
        {
            // Returns the calendar's own collection, so changes made by callers act on the
            // calendar's selection directly.
            get { return m_oYearlyCalendar.SelectedDates; }
            set { m_oYearlyCalendar.SelectedDates = value; }
        }  

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecificCoverageEditForm"/> class.
        /// </summary>
        public SpecificCoverageEditForm()
        {
            InitializeComponent();

            // Culture is set after InitializeComponent because the calendar only exists once that
            // call has created it.
            m_oYearlyCalendar.CalendarCulture = TLanguage.CurrentCulture;
            // Calendar events are relayed through this form so callers subscribe to the form
            // instead of the inner control.
            m_oYearlyCalendar.DaySelected += OnDaySelected;
            m_oYearlyCalendar.DayDeselected += OnDayDeselected;

            // Replaces the designer's fixed "Close" text with the localized cancel string at
            // runtime.
            m_btnClose.Text = TLanguage.GetString(TLanguage.CmdCancel);
        }

        private void OnDayDeselected(object sender, DaySelectedEventArgs e)
        {
            // The copy-free null check assumes handlers are added and removed on the UI thread
            // only.
            if (DayDeselected != null)
            {
                DayDeselected(sender, e);
            }
        }

        private void OnDaySelected(object sender, DaySelectedEventArgs e)
        {
            if (DaySelected != null)
            {
                DaySelected(sender, e);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The calendar handlers are only detached when components is non-null; with a null
            // container the calendar keeps its subscriptions until it is collected.
            if (disposing && components != null)
            {
                components.Dispose();

                if (m_oYearlyCalendar != null)
                {
                    m_oYearlyCalendar.DaySelected -= OnDaySelected;
                    m_oYearlyCalendar.DayDeselected -= OnDayDeselected;
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            m_btnClose = new StormButton();
            m_oYearlyCalendar = new YearlyCalendar();
            SuspendLayout();

            // m_btnClose
            m_btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnClose.BackColor = Color.Transparent;
            m_btnClose.DialogResult = DialogResult.Cancel;
            m_btnClose.Location = new Point(912, 592);
            m_btnClose.Name = "m_btnClose";
            m_btnClose.Size = new Size(75, 27);
            m_btnClose.TabIndex = 0;
            m_btnClose.Text = "Close";
            m_btnClose.UseVisualStyleBackColor = false;

            // m_oYearlyCalendar
            m_oYearlyCalendar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_oYearlyCalendar.BackColor = Color.Transparent;
            m_oYearlyCalendar.Font = DefaultStyle.DefaultFont;
            m_oYearlyCalendar.Location = new Point(8, 28);
            m_oYearlyCalendar.Name = "m_oYearlyCalendar";
            m_oYearlyCalendar.Size = new Size(989, 556);
            m_oYearlyCalendar.TabIndex = 9;

            // SpecificCoverageEditForm
            AcceptButton = m_btnClose;
            CancelButton = m_btnClose;
            ClientSize = new Size(1005, 626);
            Controls.Add(m_oYearlyCalendar);
            Controls.Add(m_btnClose);
            MinimumSize = new Size(900, 500);
            Name = "SpecificCoverageEditForm";
            ResumeLayout(false);
        }

        /// <summary>
        /// Event trigger when a day is added to the selection.
        /// </summary>
        public event DaySelectedEventHandler DaySelected;

        /// <summary>
        /// Event trigger when a day is removed from the selection.
        /// </summary>
        public event DaySelectedEventHandler DayDeselected;

    }
}
