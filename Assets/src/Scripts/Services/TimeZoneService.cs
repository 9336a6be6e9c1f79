using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;

namespace Assets.Scripts.Services
{
    /// <summary>
    /// Shows times in the time zone the user picked (an index into the offsets below, saved as
    /// GameOption.TimeZone). Server times are UTC; "server now" and every converted server time
    /// are written in the picked zone, so they compare with each other.
    /// </summary>
    public class TimeZoneService : SimpleManageObject
    {
        private static readonly TimeSpan[] Offsets = new[]
            {
                -12.0, -11.0, -10.0, -9.5, -9.0, -8.0, -7.0, -6.0, -5.0, -4.0, -3.5, -3.0, -2.0, -1.0, 0.0,
                1.0, 2.0, 3.0, 3.5, 4.0, 4.5, 5.0, 5.5, 5.75, 6.0, 6.5, 7.0, 8.0, 8.75, 9.0, 9.5, 10.0, 10.5,
                11.0, 12.0, 12.75, 13.0, 14.0,
            }
            .Select(hours => TimeSpan.FromHours(hours)).ToArray();

        public TimeSpan Offset { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            Offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
        }

        /// <summary>
        /// An index outside the list keeps the current offset.
        /// </summary>
        public void SetTimeZoneOffset(int index)
        {
            if (index >= 0 && index < Offsets.Length)
                Offset = Offsets[index];
        }

        /// <summary>
        /// The index of the offset, or of the nearest one listed.
        /// </summary>
        public int GetTimeZoneIndex(TimeSpan offset)
        {
            var nearest = Offsets.OrderBy(item => Math.Abs((item - offset).Ticks)).First();
            return Array.IndexOf(Offsets, nearest);
        }

        /// <summary>
        /// "(UTC+09:00)", "(UTC-03:30)", one per listed offset.
        /// </summary>
        public List<string> GetTimeZoneOffsetDescriptionList()
        {
            return Offsets.Select(offset => string.Format("(UTC{0}{1:hh\\:mm})", offset < TimeSpan.Zero ? "-" : "+", offset.Duration())).ToList();
        }

        public DateTime GetLocalToTimeZoneTime()
        {
            return DateTime.SpecifyKind(DateTime.UtcNow + Offset, DateTimeKind.Unspecified);
        }

        public DateTime GetServerDatetime()
        {
            return GetLocalToTimeZoneTime();
        }

        /// <summary>
        /// An unset time (DateTime.MinValue or MaxValue) stays as it is.
        /// </summary>
        public DateTime GetServerToLocaleTime(DateTime serverTime)
        {
            if (serverTime == DateTime.MinValue || serverTime == DateTime.MaxValue)
                return serverTime;
            var utc = serverTime.Kind == DateTimeKind.Local ? serverTime.ToUniversalTime() : serverTime;
            return DateTime.SpecifyKind(utc + Offset, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Time left until the server time (negative once it has passed).
        /// </summary>
        public TimeSpan GetTimeSpanByBetweenTime(DateTime serverTime)
        {
            return GetServerToLocaleTime(serverTime) - GetServerDatetime();
        }

        /// <summary>
        /// Time gone by since the server time.
        /// </summary>
        public TimeSpan GetTimeSpanByBefor(DateTime serverTime)
        {
            return GetServerDatetime() - GetServerToLocaleTime(serverTime);
        }

        public int GetMinByBetweenTime(DateTime serverTime)
        {
            return (int)GetTimeSpanByBetweenTime(serverTime).TotalMinutes;
        }

        public int GetSecondsByBetweenTime(DateTime serverTime)
        {
            return (int)GetTimeSpanByBetweenTime(serverTime).TotalSeconds;
        }
    }
}
