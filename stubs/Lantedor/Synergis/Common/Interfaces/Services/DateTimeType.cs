// Stand-in for the client's time-zone service contract (the framework assembly is not here): how much of a date and
// time a formatted string shows.
namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public enum DateTimeType
    {
        Date,
        Time,
        Datetime,
        DatetimeWithSeconds
    }
}
