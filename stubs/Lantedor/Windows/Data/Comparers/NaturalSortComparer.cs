// Stand-in for the WPF data helpers (not available here): sorts objects by properties, comparing text naturally (the
// numbers in it by value: "Camera 2" before "Camera 10").
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Lantedor.Windows.Data.Comparers
{
    public class NaturalSortComparer : IComparer
    {
        private readonly SortDescriptionCollection m_sortDescriptions;

        public NaturalSortComparer(SortDescriptionCollection sortDescriptions)
        {
            m_sortDescriptions = sortDescriptions ?? new SortDescriptionCollection();
        }

        public int Compare(object x, object y)
        {
            foreach (SortDescription sort in m_sortDescriptions)
            {
                int result = CompareValues(GetValue(x, sort.PropertyName), GetValue(y, sort.PropertyName));
                if (result != 0)
                {
                    return sort.Direction == ListSortDirection.Ascending ? result : -result;
                }
            }
            return 0;
        }

        /// <summary>
        /// Compares texts part by part: runs of digits by their value, the rest by the current culture, ignoring case.
        /// </summary>
        public static int CompareNatural(string x, string y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i, startY = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    string numberX = x.Substring(startX, i - startX).TrimStart('0');
                    string numberY = y.Substring(startY, j - startY).TrimStart('0');
                    int result = numberX.Length != numberY.Length ? numberX.Length.CompareTo(numberY.Length) : string.CompareOrdinal(numberX, numberY);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    int startX = i, startY = j;
                    while (i < x.Length && !char.IsDigit(x[i])) i++;
                    while (j < y.Length && !char.IsDigit(y[j])) j++;
                    int result = string.Compare(x.Substring(startX, i - startX), y.Substring(startY, j - startY), CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
                    if (result != 0)
                    {
                        return result;
                    }
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }

        private static object GetValue(object item, string propertyName)
        {
            if (item == null || string.IsNullOrEmpty(propertyName))
            {
                return item;
            }
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[propertyName];
            return property != null ? property.GetValue(item) : null;
        }

        private static int CompareValues(object x, object y)
        {
            if (x is string || y is string)
            {
                return CompareNatural(x as string ?? Convert.ToString(x, CultureInfo.CurrentCulture), y as string ?? Convert.ToString(y, CultureInfo.CurrentCulture));
            }
            if (x is IComparable comparable && y != null && x.GetType() == y.GetType())
            {
                return comparable.CompareTo(y);
            }
            return x == null ? (y == null ? 0 : -1) : (y == null ? 1 : 0);
        }
    }
}
