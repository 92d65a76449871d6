// Stand-in for the vendored month calendar library (not available here): a Windows Forms control that draws one
// month as a grid of days and lets the mouse select and deselect days, telling of each change by DaySelected and
// DayDeselected. Selections made by code (SelectDate, DeselectAll) raise no event.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls
{
    public class MonthCalendar : Control
    {
        const int Columns = 7;
        const int Rows = 6;

        readonly HashSet<DateTime> m_selected = new HashSet<DateTime>();
        CultureInfo m_culture = CultureInfo.CurrentCulture;
        DateTime? m_anchor;
        bool m_showWeekDays = true;
        bool m_showToday = true;

        public MonthCalendar()
        {
            ActiveMonth = new ActiveMonth(Invalidate);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public event DaySelectedEventHandler DaySelected;

        public event DaySelectedEventHandler DayDeselected;

        public ActiveMonth ActiveMonth { get; }

        public CalendarPart Header { get; } = new CalendarPart();

        public CalendarPart Footer { get; } = new CalendarPart();

        public CalendarPart WeekDays { get; } = new CalendarPart();

        public CalendarPart WeekNumbers { get; } = new CalendarPart();

        public MonthPart Month { get; } = new MonthPart();

        public ImageList ImageList { get; set; }

        /// <summary>
        /// This stub stores SelectionMode and SelectButton but never reads them: any left-button
        /// drag selects or deselects a run of days, whereas the library limits selection by the
        /// mode and by the chosen button.
        /// </summary>
        public mcSelectionMode SelectionMode { get; set; }

        public mcSelectButton SelectButton { get; set; }

        public bool ShowTrailingDates { get; set; } = true;

        public bool ShowToday
        {
            get { return m_showToday; }
            set { m_showToday = value; Invalidate(); }
        }

        public bool ShowWeekDays
        {
            get { return m_showWeekDays; }
            set { m_showWeekDays = value; Invalidate(); }
        }

        public CultureInfo Culture
        {
            get { return m_culture; }
            set { m_culture = value ?? CultureInfo.CurrentCulture; Invalidate(); }
        }

        public void SelectDate(DateTime date)
        {
            if (m_selected.Add(date.Date))
                Invalidate();
        }

        public void DeselectAll()
        {
            m_selected.Clear();
            Invalidate();
        }

        /// <summary>
        /// The cell of a day of the active month, or an empty rectangle for a day of another month.
        /// </summary>
        public Rectangle DayRectangle(DateTime date)
        {
            DateTime first = new DateTime(ActiveMonth.Year, ActiveMonth.Month, 1);
            if (date.Year != first.Year || date.Month != first.Month)
                return Rectangle.Empty;
            int index = date.Day - 1 + Offset(first);
            Rectangle grid = GridBounds();
            int width = grid.Width / Columns;
            int height = grid.Height / Rows;
            return new Rectangle(grid.Left + (index % Columns) * width, grid.Top + (index / Columns) * height, width, height);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            m_anchor = e.Button == MouseButtons.Left ? DayAt(e.Location) : null;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            DateTime? anchor = m_anchor;
            m_anchor = null;
            DateTime? end = DayAt(e.Location);
            if (anchor == null || end == null || e.Button != MouseButtons.Left)
                return;

            DateTime from = anchor.Value < end.Value ? anchor.Value : end.Value;
            DateTime to = anchor.Value < end.Value ? end.Value : anchor.Value;
            bool select = !m_selected.Contains(anchor.Value);
            var changed = new List<string>();
            for (DateTime day = from; day <= to; day = day.AddDays(1))
            {
                if (select ? m_selected.Add(day) : m_selected.Remove(day))
                    changed.Add(day.ToShortDateString());
            }
            if (changed.Count == 0)
                return;
            Invalidate();
            var args = new DaySelectedEventArgs(changed.ToArray());
            if (select)
                DaySelected?.Invoke(this, args);
            else
                DayDeselected?.Invoke(this, args);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            DateTime first = new DateTime(ActiveMonth.Year, ActiveMonth.Month, 1);
            Rectangle header = new Rectangle(0, 0, Width, HeaderHeight());
            using (var brush = new SolidBrush(SystemColors.ActiveCaption))
                g.FillRectangle(brush, header);
            TextRenderer.DrawText(g, first.ToString("MMMM yyyy", m_culture), Header.Font, header, Header.TextColor);

            Rectangle grid = GridBounds();
            int width = grid.Width / Columns;
            if (m_showWeekDays)
            {
                for (int column = 0; column < Columns; column++)
                {
                    var day = (DayOfWeek)(((int)m_culture.DateTimeFormat.FirstDayOfWeek + column) % Columns);
                    var cell = new Rectangle(grid.Left + column * width, header.Bottom, width, grid.Top - header.Bottom);
                    TextRenderer.DrawText(g, m_culture.DateTimeFormat.GetAbbreviatedDayName(day), WeekDays.Font, cell, WeekDays.TextColor);
                }
            }

            int days = DateTime.DaysInMonth(first.Year, first.Month);
            for (int d = 0; d < days; d++)
            {
                DateTime date = first.AddDays(d);
                Rectangle cell = DayRectangle(date);
                Color text = ForeColor;
                if (m_selected.Contains(date))
                {
                    using (var brush = new SolidBrush(Month.Colors.SelectedDate))
                        g.FillRectangle(brush, cell);
                    text = Month.Colors.SelectedText;
                }
                TextRenderer.DrawText(g, date.Day.ToString(m_culture), Month.DateFont, cell, text);
            }

            if (m_showToday)
            {
                var footer = new Rectangle(0, grid.Bottom, Width, Height - grid.Bottom);
                TextRenderer.DrawText(g, DateTime.Today.ToString("d", m_culture), Footer.Font, footer, Footer.TextColor);
            }
        }

        DateTime? DayAt(Point point)
        {
            DateTime first = new DateTime(ActiveMonth.Year, ActiveMonth.Month, 1);
            int days = DateTime.DaysInMonth(first.Year, first.Month);
            for (int d = 0; d < days; d++)
            {
                if (DayRectangle(first.AddDays(d)).Contains(point))
                    return first.AddDays(d);
            }
            return null;
        }

        int Offset(DateTime first)
        {
            return ((int)first.DayOfWeek - (int)m_culture.DateTimeFormat.FirstDayOfWeek + Columns) % Columns;
        }

        int HeaderHeight()
        {
            return Header.Font.Height + 6;
        }

        Rectangle GridBounds()
        {
            int top = HeaderHeight() + (m_showWeekDays ? WeekDays.Font.Height + 4 : 0);
            int bottom = Height - (m_showToday ? Footer.Font.Height + 4 : 0);
            return new Rectangle(0, top, Width, Math.Max(Rows, bottom - top));
        }
    }
}
