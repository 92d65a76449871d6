// Stand-in for the vendored month calendar library (not available here): the month and year that a calendar shows.
using System;

namespace Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls
{
    public class ActiveMonth
    {
        readonly Action m_changed;
        int m_month = DateTime.Today.Month;
        int m_year = DateTime.Today.Year;

        internal ActiveMonth(Action changed)
        {
            m_changed = changed;
        }

        public int Month
        {
            get { return m_month; }
            set
            {
                if (value < 1 || value > 12)
                    throw new ArgumentOutOfRangeException(nameof(value));
                m_month = value;
                m_changed();
            }
        }

        public int Year
        {
            get { return m_year; }
            set
            {
                if (value < DateTime.MinValue.Year || value > DateTime.MaxValue.Year)
                    throw new ArgumentOutOfRangeException(nameof(value));
                m_year = value;
                m_changed();
            }
        }
    }
}
