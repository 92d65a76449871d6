// Stand-in for the framework's relative time unit (the framework assembly is not here): the unit of a "last N units"
// time range; the singular names stand for the same units as the plural ones.
namespace Lantedor
{
    public enum RelativeTimeUnit
    {
        Seconds = 0,
        Second = Seconds,
        Minutes = 1,
        Minute = Minutes,
        Hours = 2,
        Hour = Hours,
        Days = 3,
        Day = Days,
        Weeks = 4,
        Week = Weeks,
        Months = 5,
        Month = Months,
        Years = 6,
        Year = Years,
        HoursExact = 7,
        MinutesExact = 8
    }
}
