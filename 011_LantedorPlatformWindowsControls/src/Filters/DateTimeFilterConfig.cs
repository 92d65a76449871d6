/*
 * Supplies date-time filter settings: the base class returns the DateTimeFilter defaults and false
 * for future dates, and the sealed future variant overrides only IsDateTimeInFuture to return
 * true.
 */
using System;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    public abstract class DateTimeFilterConfig
    {
        public virtual TimeSpan InitialOffset => DateTimeFilter.DefaultInitialOffset;

        public virtual bool IsDayFilter => DateTimeFilter.DefaultIsDayFilter;

        public virtual TimeSpan MaximumOffset => DateTimeFilter.DefaultMaximumOffset;

        public virtual TimeSpan MinimumOffset => DateTimeFilter.DefaultMinimumOffset;

        public virtual bool IsDateTimeInFuture => false;
    }

    public sealed class DateTimeFilterInFutureConfig : DateTimeFilterConfig
    {
        public override bool IsDateTimeInFuture => true;
    }
}
