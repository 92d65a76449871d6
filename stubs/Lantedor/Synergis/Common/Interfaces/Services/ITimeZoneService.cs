// Stand-in for the client's time-zone service contract (the framework assembly is not here; the workspace hands the
// service in): converts times between UTC and the zone of the user or of an entity.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface ITimeZoneService
    {
        TimeZoneInfo TimeZone { get; }

        bool IsTimeZoneDisplayed { get; }

        event EventHandler Modified;

        TimeZoneInfo GetTimeZone(Guid entityGuid);

        DateTime ConvertTimeToLocal(DateTime utcTime, TimeZoneInfo timeZone);

        DateTime ConvertTimeToLocal(DateTime utcTime, Guid entityGuid);

        DateTime ConvertTimeToUTC(DateTime localTime, TimeZoneInfo timeZone);

        DateTime ConvertTimeToUTC(DateTime localTime, Guid entityGuid);

        string ConvertDateTimeToLocalString(DateTime utcTime, TimeZoneInfo timeZone, DateTimeType type);

        string ConvertDateTimeToLocalString(DateTime utcTime, Guid entityGuid, DateTimeType type);
    }
}
