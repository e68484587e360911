using System;
using Cassandra;

namespace Lordario.GuidUtils
{
    /// <summary>
    /// Version 1 (time-based) UUIDs, which Cassandra orders by the instant they carry, so the log
    /// table can slice and sort its entries by them.
    /// </summary>
    public static class GuidGenerator
    {
        public static Guid GenerateTimeBasedGuid(DateTimeOffset date)
        {
            return TimeUuid.NewId(date);
        }

        public static DateTimeOffset GetDateTimeOffset(Guid guid)
        {
            return ((TimeUuid)guid).GetDate();
        }
    }
}
