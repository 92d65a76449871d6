/*
 * Maps each search comparison to the operator text used in a database query.
 */
using System;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Operators we support for database queries.
    /// </summary>
    public static class SearchComparisonExtensions
    {
        public static string ToOperatorString(this SearchComparison comparison)
        {
            switch (comparison)
            {
                case SearchComparison.Equal:
                    return "=";
                case SearchComparison.Greater:
                    // Greater and Less are strict, so a bound equal to the value does not match.
                    return ">";
                case SearchComparison.Less:
                    return "<";
                default:
                    // Any value other than the three handled members throws.
                    throw new NotSupportedException("Invalid search comparison operator.");
            }
        }
    }
}
