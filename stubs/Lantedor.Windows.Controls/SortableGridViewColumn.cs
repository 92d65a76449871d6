// Stand-in for the WPF toolkit (not available here): a column of a sortable list view that can be hidden (a hidden
// column takes no width and gets its width back when shown again).
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public class SortableGridViewColumn : GridViewColumn
    {
        private bool m_isVisible = true;
        private double m_visibleWidth = double.NaN;

        public bool IsVisible
        {
            get { return m_isVisible; }
            set
            {
                if (value == m_isVisible)
                {
                    return;
                }
                m_isVisible = value;
                if (value)
                {
                    Width = m_visibleWidth;
                }
                else
                {
                    m_visibleWidth = Width;
                    Width = 0;
                }
            }
        }
    }
}
