/*
 * A Windows Forms user control that shows one year as twelve month calendars in a four-by-three
 * grid, with buttons that step the year back and forward. It keeps one collection of selected
 * dates that can span any number of years, and the month calendars display only the dates in the
 * current year. Setting Year or SelectedDates clears every month's visible selection, then
 * reselects from the collection. Selections and deselections made in any month update the
 * collection and are re-raised through this control's own events. Resizing recomputes each
 * calendar's size and grid position.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Globalization;

using Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls;
using MonthCalendar = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.MonthCalendar;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Forms;
using Lantedor.Windows.Forms.Controls;

namespace Lantedor.Platform.Windows.Controls.Coverage
{
	using Images = Lantedor.Sentinel.Common.Enumerations.Images;

	public class YearlyCalendar : StormUserControl
	{
		#region Members
        /// <summary>
        /// Index i holds month i + 1; SelectDates relies on this order when it maps a date's Month
        /// to a calendar.
        /// </summary>
        private MonthCalendar[] m_aCalendars              = new MonthCalendar[12];
        private Collection<DateTime> m_oSelectedDates           = new Collection<DateTime>();

        /// <summary>
        /// This starts at the current year, so the constructor's Year assignment finds no change.
        /// </summary>
        private int m_nCurrentYear = DateTime.Now.Year;
        #endregion

		#region Constructor
		public YearlyCalendar()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_aCalendars[0] = m_oJanuary;
			m_aCalendars[1] = m_oFebruary;
			m_aCalendars[2] = m_oMarch;
			m_aCalendars[3] = m_oApril;
			m_aCalendars[4] = m_oMay;
			m_aCalendars[5] = m_oJune;
			m_aCalendars[6] = m_oJuly;
			m_aCalendars[7] = m_oAugust;
			m_aCalendars[8] = m_oSeptember;
			m_aCalendars[9] = m_oOctober;
			m_aCalendars[10] = m_oNovember;
			m_aCalendars[11] = m_oDecember;

            for (int i = 0; i < m_aCalendars.Length; i++)
            {
                // These subscriptions are removed again in Dispose.
                m_aCalendars[i].DaySelected += new DaySelectedEventHandler(OnDaySelected);
                m_aCalendars[i].DayDeselected += new DaySelectedEventHandler(OnDayDeselected);
                m_aCalendars[i].SelectButton = mcSelectButton.None;
            }

			m_btnPreviousYear.Behavior = new StormButton.ButtonBehavior(m_btnPreviousYear, StormButtonSkinManager.ButtonStyle.PreviousButton);
			m_btnNextYear.Behavior = new StormButton.ButtonBehavior(m_btnNextYear, StormButtonSkinManager.ButtonStyle.NextButton);
	
			m_btnPreviousYear.Image = ImageProvider.GetImage(Images.SmallImage.Prev);
			m_btnNextYear.Image = ImageProvider.GetImage(Images.SmallImage.Next);

			m_btnPreviousYear.ToolTip = TLanguage.GetString(1218);
			m_btnNextYear.ToolTip = TLanguage.GetString(1217);

            // m_nCurrentYear already equals this value, so the setter body is skipped, and the
            // label must be filled in directly on the next line.
            Year = DateTime.Now.Year;
            m_lblYear.Text = m_nCurrentYear.ToString();
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Write-only. When TLanguage.CurrentCulture is a two-letter neutral culture, the assigned
        /// value is ignored: "en" becomes "en-CA", "fr" becomes "fr-CA", and any other such culture
        /// is used as is. Otherwise every month calendar gets the assigned culture.
        /// </summary>
        public CultureInfo CalendarCulture
        {
            set
            {
                CultureInfo culture = value;
                if (TLanguage.CurrentCulture.IsNeutralCulture && 
                    TLanguage.CurrentCulture.Name.Length == 2)
                {
                    string lang = TLanguage.CurrentCulture.Name.ToLower();
                    if (lang == "en" || lang == "fr")
                    {
                        culture = new CultureInfo(string.Format("{0}-CA",TLanguage.CurrentCulture.Name));
                    }
                    else
                    {
                        culture = TLanguage.CurrentCulture;
                    }
                }

                for (int i = 0; i < 12; i++)
                {
                    m_aCalendars[i].Culture = culture;
                }
            }
        }

        /// <summary>
        /// Assigning the current year does nothing. Otherwise the old year's marks are cleared
        /// before the year changes, and the stored dates of the new year are marked afterwards.
        /// </summary>
        public int Year
        {
            get
            {
                return m_nCurrentYear;
            }
            set
            {
                if (value != m_nCurrentYear)
                {
                    DeselectDates();

                    m_nCurrentYear = value;

                    // The buttons are disabled at the DateTime bounds (years 1 and 9999), so
                    // stepping can never leave the range.
                    m_btnPreviousYear.Enabled = m_nCurrentYear > DateTime.MinValue.Year;
                    m_btnNextYear.Enabled = m_nCurrentYear < DateTime.MaxValue.Year;
                    m_lblYear.Text = m_nCurrentYear.ToString();

                    for (int i = 0; i < 12; i++)
                    {
                        // Only the year of each calendar changes; each calendar keeps the month it
                        // was given in the designer.
                        m_aCalendars[i].ActiveMonth.Year = value;
                    }

                    SelectDates();
                }
            }
        }

        /// <summary>
        /// The getter returns the live collection, so edits made through it show only after the
        /// next Year or SelectedDates assignment. A null assignment clears the existing collection.
        /// Any other value replaces it by reference, so the caller and this control then share that
        /// collection.
        /// </summary>
        public Collection<DateTime> SelectedDates
        {
            get
            {
                return m_oSelectedDates;
            }
            set
            {
                DeselectDates();

                if (value == null)
                {
                    m_oSelectedDates.Clear();
                }
                else
                {
                    m_oSelectedDates = value;
                }

                SelectDates();
            }
        }
        #endregion Properties

        #region Protected Methods
        /// <summary>
        /// Detaches the month handlers so the calendars no longer call back into this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
                for (int i = 0; i < m_aCalendars.Length; i++)
                {
                    m_aCalendars[i].DaySelected -= new DaySelectedEventHandler(OnDaySelected);
                    m_aCalendars[i].DayDeselected -= new DaySelectedEventHandler(OnDayDeselected);
                }
            }
            base.Dispose( disposing );
        }
        #endregion Protected Methods

        #region Events
        /// <summary>
        /// Raised after the collection is updated, with the originating month calendar as the
        /// sender.
        /// </summary>
        public event DaySelectedEventHandler DaySelected;
        public event DaySelectedEventHandler DayDeselected;
        #endregion Events

        #region Events Handlers
        private void DeselectDates()
        {
            for (int i = 0; i < 12; i++)
            {
                m_aCalendars[i].DeselectAll();
            }
        }

        /// <summary>
        /// Marks only the stored dates in the current year. For example, 2024-03-15 with Year 2024
        /// goes to index 2, the March calendar.
        /// </summary>
        private void SelectDates()
        {
            foreach(DateTime oDate in m_oSelectedDates)
            {
                if (oDate.Year == m_nCurrentYear)
                {
                    m_aCalendars[oDate.Month - 1].SelectDate(oDate);
                }
            }
        }
        
        /// <summary>
        /// Each day string is parsed with the current culture's rules; a string that does not parse
        /// throws before the event is re-raised.
        /// </summary>
        private void OnDayDeselected(object sender, DaySelectedEventArgs e)
        {
            foreach (string sDate in e.Days)
            {
                m_oSelectedDates.Remove(DateTime.Parse(sDate));
            }

            if (DayDeselected != null)
            {
                DayDeselected(sender, e);
            }
        }

        private void OnDaySelected(object sender, DaySelectedEventArgs e)
        {
            foreach (string sDate in e.Days)
            {
                // The Contains check keeps each date in the collection at most once, even when a
                // range overlaps dates already stored.
                DateTime oDate = DateTime.Parse(sDate);

                if (!m_oSelectedDates.Contains(oDate))
                {
                    m_oSelectedDates.Add(oDate);
                }
            }

            if (DaySelected != null)
            {
                DaySelected(sender, e);
            }
        }

        private void OnBtnPreviousClick(object sender, EventArgs e)
        {
            // This goes through the Year setter, so the selection refresh and the button limits
            // apply.
            this.Year -= 1;
        }

        private void OnBtnNextClick(object sender, EventArgs e)
        {
            this.Year += 1;
        }

        private void OnResize(object sender, EventArgs e)
        {
            int nWidth;
            int nHeight;

            // Uses four columns and three rows with 8-pixel gaps. At the designer size of 904x648,
            // with a 24-pixel label, each calendar is (904-40)/4 = 216 wide and (648-40-24)/3 =
            // 194 high.
            nWidth = (base.Width - 40) / 4;
            nHeight = (base.Height - 40 - m_lblYear.Height) / 3;
            for (int i = 0; i < 12; i++)
            {
                m_aCalendars[i].Width = nWidth;
                m_aCalendars[i].Height = nHeight;
                // For i = 5 (June): column 5 % 4 = 1 gives Left = 8 + 224 = 232, and row 5 / 4 = 1
                // gives Top = 16 + 24 + 202 = 242.
                m_aCalendars[i].Left = 8 + ((8 + nWidth) * (i % 4));
                m_aCalendars[i].Top = 16 + m_lblYear.Height + ((8 + nHeight) * (i / 4));
            }
        }
        #endregion Events Handlers

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( YearlyCalendar ) );
            this.m_oJanuary = new MonthCalendar();
            this.m_oFebruary = new MonthCalendar();
            this.m_oMarch = new MonthCalendar();
            this.m_oApril = new MonthCalendar();
            this.m_oMay = new MonthCalendar();
            this.m_oJune = new MonthCalendar();
            this.m_oJuly = new MonthCalendar();
            this.m_oAugust = new MonthCalendar();
            this.m_oSeptember = new MonthCalendar();
            this.m_oOctober = new MonthCalendar();
            this.m_oNovember = new MonthCalendar();
            this.m_oDecember = new MonthCalendar();
            this.m_btnPreviousYear = new StormButton();
            this.m_btnNextYear = new StormButton();
            this.m_lblYear = new Label();
            this.SuspendLayout();
            // 
            // m_oJanuary
            // 
            this.m_oJanuary.ActiveMonth.Month = 1;
            this.m_oJanuary.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oJanuary.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oJanuary.Header.TextColor = Color.White;
            this.m_oJanuary.ImageList = null;
            this.m_oJanuary.Location = new Point( 8, 48 );
            this.m_oJanuary.Month.Colors.FocusDate = Color.Black;
            this.m_oJanuary.Month.Colors.FocusText = Color.Black;
            this.m_oJanuary.Month.Colors.SelectedDate = Color.Black;
            this.m_oJanuary.Month.Colors.SelectedText = Color.Black;
            this.m_oJanuary.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oJanuary.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oJanuary.Name = "m_oJanuary";
            this.m_oJanuary.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oJanuary.ShowToday = false;
            this.m_oJanuary.ShowTrailingDates = false;
            this.m_oJanuary.Size = new Size( 216, 192 );
            this.m_oJanuary.TabIndex = 0;
            this.m_oJanuary.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oJanuary.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oFebruary
            // 
            this.m_oFebruary.ActiveMonth.Month = 2;
            this.m_oFebruary.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oFebruary.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oFebruary.Header.TextColor = Color.White;
            this.m_oFebruary.ImageList = null;
            this.m_oFebruary.Location = new Point( 232, 48 );
            this.m_oFebruary.Month.Colors.FocusDate = Color.Black;
            this.m_oFebruary.Month.Colors.FocusText = Color.Black;
            this.m_oFebruary.Month.Colors.SelectedDate = Color.Black;
            this.m_oFebruary.Month.Colors.SelectedText = Color.Black;
            this.m_oFebruary.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oFebruary.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oFebruary.Name = "m_oFebruary";
            this.m_oFebruary.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oFebruary.ShowToday = false;
            this.m_oFebruary.ShowTrailingDates = false;
            this.m_oFebruary.Size = new Size( 216, 192 );
            this.m_oFebruary.TabIndex = 1;
            this.m_oFebruary.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oFebruary.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oMarch
            // 
            this.m_oMarch.ActiveMonth.Month = 3;
            this.m_oMarch.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oMarch.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oMarch.Header.TextColor = Color.White;
            this.m_oMarch.ImageList = null;
            this.m_oMarch.Location = new Point( 456, 48 );
            this.m_oMarch.Month.Colors.FocusDate = Color.Black;
            this.m_oMarch.Month.Colors.FocusText = Color.Black;
            this.m_oMarch.Month.Colors.SelectedDate = Color.Black;
            this.m_oMarch.Month.Colors.SelectedText = Color.Black;
            this.m_oMarch.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oMarch.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oMarch.Name = "m_oMarch";
            this.m_oMarch.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oMarch.ShowToday = false;
            this.m_oMarch.ShowTrailingDates = false;
            this.m_oMarch.Size = new Size( 216, 192 );
            this.m_oMarch.TabIndex = 2;
            this.m_oMarch.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oMarch.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oApril
            // 
            this.m_oApril.ActiveMonth.Month = 4;
            this.m_oApril.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oApril.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oApril.Header.TextColor = Color.White;
            this.m_oApril.ImageList = null;
            this.m_oApril.Location = new Point( 680, 48 );
            this.m_oApril.Month.Colors.FocusDate = Color.Black;
            this.m_oApril.Month.Colors.FocusText = Color.Black;
            this.m_oApril.Month.Colors.SelectedDate = Color.Black;
            this.m_oApril.Month.Colors.SelectedText = Color.Black;
            this.m_oApril.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oApril.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oApril.Name = "m_oApril";
            this.m_oApril.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oApril.ShowToday = false;
            this.m_oApril.ShowTrailingDates = false;
            this.m_oApril.Size = new Size( 216, 192 );
            this.m_oApril.TabIndex = 3;
            this.m_oApril.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oApril.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oMay
            // 
            this.m_oMay.ActiveMonth.Month = 5;
            this.m_oMay.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oMay.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oMay.Header.TextColor = Color.White;
            this.m_oMay.ImageList = null;
            this.m_oMay.Location = new Point( 8, 248 );
            this.m_oMay.Month.Colors.FocusDate = Color.Black;
            this.m_oMay.Month.Colors.FocusText = Color.Black;
            this.m_oMay.Month.Colors.SelectedDate = Color.Black;
            this.m_oMay.Month.Colors.SelectedText = Color.Black;
            this.m_oMay.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oMay.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oMay.Name = "m_oMay";
            this.m_oMay.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oMay.ShowToday = false;
            this.m_oMay.ShowTrailingDates = false;
            this.m_oMay.ShowWeekDays = false;
            this.m_oMay.Size = new Size( 216, 192 );
            this.m_oMay.TabIndex = 4;
            this.m_oMay.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oMay.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oJune
            // 
            this.m_oJune.ActiveMonth.Month = 6;
            this.m_oJune.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oJune.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oJune.Header.TextColor = Color.White;
            this.m_oJune.ImageList = null;
            this.m_oJune.Location = new Point( 232, 248 );
            this.m_oJune.Month.Colors.FocusDate = Color.Black;
            this.m_oJune.Month.Colors.FocusText = Color.Black;
            this.m_oJune.Month.Colors.SelectedDate = Color.Black;
            this.m_oJune.Month.Colors.SelectedText = Color.Black;
            this.m_oJune.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oJune.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oJune.Name = "m_oJune";
            this.m_oJune.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oJune.ShowToday = false;
            this.m_oJune.ShowTrailingDates = false;
            this.m_oJune.ShowWeekDays = false;
            this.m_oJune.Size = new Size( 216, 192 );
            this.m_oJune.TabIndex = 5;
            this.m_oJune.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oJune.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oJuly
            // 
            this.m_oJuly.ActiveMonth.Month = 7;
            this.m_oJuly.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oJuly.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oJuly.Header.TextColor = Color.White;
            this.m_oJuly.ImageList = null;
            this.m_oJuly.Location = new Point( 456, 248 );
            this.m_oJuly.Month.Colors.FocusDate = Color.Black;
            this.m_oJuly.Month.Colors.FocusText = Color.Black;
            this.m_oJuly.Month.Colors.SelectedDate = Color.Black;
            this.m_oJuly.Month.Colors.SelectedText = Color.Black;
            this.m_oJuly.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oJuly.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oJuly.Name = "m_oJuly";
            this.m_oJuly.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oJuly.ShowToday = false;
            this.m_oJuly.ShowTrailingDates = false;
            this.m_oJuly.ShowWeekDays = false;
            this.m_oJuly.Size = new Size( 216, 192 );
            this.m_oJuly.TabIndex = 6;
            this.m_oJuly.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oJuly.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oAugust
            // 
            this.m_oAugust.ActiveMonth.Month = 8;
            this.m_oAugust.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oAugust.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oAugust.Header.TextColor = Color.White;
            this.m_oAugust.ImageList = null;
            this.m_oAugust.Location = new Point( 680, 248 );
            this.m_oAugust.Month.Colors.FocusDate = Color.Black;
            this.m_oAugust.Month.Colors.FocusText = Color.Black;
            this.m_oAugust.Month.Colors.SelectedDate = Color.Black;
            this.m_oAugust.Month.Colors.SelectedText = Color.Black;
            this.m_oAugust.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oAugust.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oAugust.Name = "m_oAugust";
            this.m_oAugust.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oAugust.ShowToday = false;
            this.m_oAugust.ShowTrailingDates = false;
            this.m_oAugust.ShowWeekDays = false;
            this.m_oAugust.Size = new Size( 216, 192 );
            this.m_oAugust.TabIndex = 7;
            this.m_oAugust.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oAugust.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oSeptember
            // 
            this.m_oSeptember.ActiveMonth.Month = 9;
            this.m_oSeptember.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oSeptember.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oSeptember.Header.TextColor = Color.White;
            this.m_oSeptember.ImageList = null;
            this.m_oSeptember.Location = new Point( 8, 448 );
            this.m_oSeptember.Month.Colors.FocusDate = Color.Black;
            this.m_oSeptember.Month.Colors.FocusText = Color.Black;
            this.m_oSeptember.Month.Colors.SelectedDate = Color.Black;
            this.m_oSeptember.Month.Colors.SelectedText = Color.Black;
            this.m_oSeptember.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oSeptember.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oSeptember.Name = "m_oSeptember";
            this.m_oSeptember.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oSeptember.ShowToday = false;
            this.m_oSeptember.ShowTrailingDates = false;
            this.m_oSeptember.ShowWeekDays = false;
            this.m_oSeptember.Size = new Size( 216, 192 );
            this.m_oSeptember.TabIndex = 8;
            this.m_oSeptember.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oSeptember.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oOctober
            // 
            this.m_oOctober.ActiveMonth.Month = 10;
            this.m_oOctober.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oOctober.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oOctober.Header.TextColor = Color.White;
            this.m_oOctober.ImageList = null;
            this.m_oOctober.Location = new Point( 232, 448 );
            this.m_oOctober.Month.Colors.FocusDate = Color.Black;
            this.m_oOctober.Month.Colors.FocusText = Color.Black;
            this.m_oOctober.Month.Colors.SelectedDate = Color.Black;
            this.m_oOctober.Month.Colors.SelectedText = Color.Black;
            this.m_oOctober.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oOctober.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oOctober.Name = "m_oOctober";
            this.m_oOctober.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oOctober.ShowToday = false;
            this.m_oOctober.ShowTrailingDates = false;
            this.m_oOctober.ShowWeekDays = false;
            this.m_oOctober.Size = new Size( 216, 192 );
            this.m_oOctober.TabIndex = 9;
            this.m_oOctober.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oOctober.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oNovember
            // 
            this.m_oNovember.ActiveMonth.Month = 11;
            this.m_oNovember.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oNovember.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oNovember.Header.TextColor = Color.White;
            this.m_oNovember.ImageList = null;
            this.m_oNovember.Location = new Point( 456, 448 );
            this.m_oNovember.Month.Colors.FocusDate = Color.Black;
            this.m_oNovember.Month.Colors.FocusText = Color.Black;
            this.m_oNovember.Month.Colors.SelectedDate = Color.Black;
            this.m_oNovember.Month.Colors.SelectedText = Color.Black;
            this.m_oNovember.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oNovember.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oNovember.Name = "m_oNovember";
            this.m_oNovember.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oNovember.ShowToday = false;
            this.m_oNovember.ShowTrailingDates = false;
            this.m_oNovember.ShowWeekDays = false;
            this.m_oNovember.Size = new Size( 216, 192 );
            this.m_oNovember.TabIndex = 10;
            this.m_oNovember.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oNovember.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_oDecember
            // 
            this.m_oDecember.ActiveMonth.Month = 12;
            this.m_oDecember.Footer.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oDecember.Header.Font = (Font)DefaultStyle.DefaultFontBold.Clone();
            this.m_oDecember.Header.TextColor = Color.White;
            this.m_oDecember.ImageList = null;
            this.m_oDecember.Location = new Point( 680, 448 );
            this.m_oDecember.Month.Colors.FocusDate = Color.Black;
            this.m_oDecember.Month.Colors.FocusText = Color.Black;
            this.m_oDecember.Month.Colors.SelectedDate = Color.Black;
            this.m_oDecember.Month.Colors.SelectedText = Color.Black;
            this.m_oDecember.Month.DateFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oDecember.Month.TextFont = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oDecember.Name = "m_oDecember";
            this.m_oDecember.SelectionMode = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.mcSelectionMode.DateRange;
            this.m_oDecember.ShowToday = false;
            this.m_oDecember.ShowTrailingDates = false;
            this.m_oDecember.ShowWeekDays = false;
            this.m_oDecember.Size = new Size( 216, 192 );
            this.m_oDecember.TabIndex = 11;
            this.m_oDecember.WeekDays.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_oDecember.WeekNumbers.Font = (Font)DefaultStyle.DefaultFont.Clone();
            // 
            // m_btnPreviousYear
            // 
            this.m_btnPreviousYear.Anchor = (AnchorStyles)( AnchorStyles.Top | AnchorStyles.Right );
            this.m_btnPreviousYear.Behavior.Animate = false;
            this.m_btnPreviousYear.Behavior.IsToggled = false;
            this.m_btnPreviousYear.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_btnPreviousYear.Location = new Point( 829, 11 );
            this.m_btnPreviousYear.Name = "m_btnPreviousYear";
            this.m_btnPreviousYear.ShowImage = true;
            this.m_btnPreviousYear.ShowText = true;
            this.m_btnPreviousYear.Size = new Size( 35, 26 );
            this.m_btnPreviousYear.TabIndex = 13;
            this.m_btnPreviousYear.Click += new EventHandler( OnBtnPreviousClick );
            // 
            // m_btnNextYear
            // 
            this.m_btnNextYear.Anchor = (AnchorStyles)( AnchorStyles.Top | AnchorStyles.Right );
            this.m_btnNextYear.Behavior.Animate = false;
            this.m_btnNextYear.Behavior.IsToggled = false;
            this.m_btnNextYear.Font = (Font)DefaultStyle.DefaultFont.Clone();
            this.m_btnNextYear.Location = new Point( 864, 11 );
            this.m_btnNextYear.Name = "m_btnNextYear";
            this.m_btnNextYear.ShowImage = true;
            this.m_btnNextYear.ShowText = true;
            this.m_btnNextYear.Size = new Size( 35, 26 );
            this.m_btnNextYear.TabIndex = 14;
            this.m_btnNextYear.Click += new EventHandler( OnBtnNextClick );
            // 
            // m_lblYear
            // 
            this.m_lblYear.Anchor = (AnchorStyles)( ( AnchorStyles.Top | AnchorStyles.Left ) | AnchorStyles.Right );
            this.m_lblYear.BackColor = Color.Transparent;
            this.m_lblYear.Font = new Font( "Segoe UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte) ( 0 ) ) );
            this.m_lblYear.ForeColor = Color.Transparent;
            this.m_lblYear.Location = new Point( 80, 12 );
            this.m_lblYear.Name = "m_lblYear";
            this.m_lblYear.Size = new Size( 744, 24 );
            this.m_lblYear.TabIndex = 15;
            this.m_lblYear.Text = "2005";
            this.m_lblYear.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // YearlyCalendar
            // 
            this.Controls.Add( this.m_lblYear );
            this.Controls.Add( this.m_btnNextYear );
            this.Controls.Add( this.m_btnPreviousYear );
            this.Controls.Add( this.m_oDecember );
            this.Controls.Add( this.m_oNovember );
            this.Controls.Add( this.m_oOctober );
            this.Controls.Add( this.m_oSeptember );
            this.Controls.Add( this.m_oAugust );
            this.Controls.Add( this.m_oJuly );
            this.Controls.Add( this.m_oJune );
            this.Controls.Add( this.m_oMay );
            this.Controls.Add( this.m_oApril );
            this.Controls.Add( this.m_oMarch );
            this.Controls.Add( this.m_oFebruary );
            this.Controls.Add( this.m_oJanuary );
            this.Font = DefaultStyle.DefaultFont;
            this.Name = "YearlyCalendar";
            this.Size = new Size( 904, 648 );
            this.Resize += new EventHandler( this.OnResize );
            this.ResumeLayout( false );
        }

        private Container components;
        private StormButton m_btnPreviousYear;
        private StormButton m_btnNextYear;
        private Label m_lblYear;
        private MonthCalendar m_oJanuary;
        private MonthCalendar m_oFebruary;
        private MonthCalendar m_oMarch;
        private MonthCalendar m_oApril;
        private MonthCalendar m_oMay;
        private MonthCalendar m_oJune;
        private MonthCalendar m_oJuly;
        private MonthCalendar m_oAugust;
        private MonthCalendar m_oSeptember;
        private MonthCalendar m_oOctober;
        private MonthCalendar m_oNovember;
        private MonthCalendar m_oDecember;
        #endregion
    }
}
