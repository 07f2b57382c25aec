using System;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    /// <summary>
    /// Период отбора документов: последние день, неделя, месяц (по сегодняшний день включительно) или выбранный вручную.
    /// </summary>
    public class DateRange
    {
        public enum RangeType
        {
            Day,
            Week,
            Month,
            Custom
        }

        public DateRange(RangeType type)
            : this(type, DateTime.Today)
        {
        }

        /// <summary>
        /// DateTo is the last tick of today, so every preset range includes today. Custom is
        /// handled by the default branch and gets the month range.
        /// </summary>
        public DateRange(RangeType type, DateTime today)
        {
            Type = type;
            DateTo = EndOfDay(today);
            switch (type)
            {
                case RangeType.Day:
                    DateFrom = today.Date;
                    break;
                case RangeType.Week:
                    // Seven days: today plus the six before it.
                    DateFrom = today.Date.AddDays(-6);
                    break;
                default:
                    // Covers Month and Custom. If today is the 15th, the range starts on the 16th
                    // of the previous month. A shorter previous month clamps, so the 31st gives a
                    // start on the 1st or the day after the previous month's last day.
                    DateFrom = today.Date.AddMonths(-1).AddDays(1);
                    break;
            }
        }

        /// <summary>
        /// Период, выбранный вручную; пустая граница - без ограничения.
        /// </summary>
        public DateRange(DateTime? dateFrom, DateTime? dateTo)
        {
            Type = RangeType.Custom;
            // A missing bound becomes MinValue or MaxValue, which ToString shows as "...".
            DateFrom = dateFrom.HasValue ? dateFrom.Value.Date : DateTime.MinValue;
            DateTo = dateTo.HasValue ? EndOfDay(dateTo.Value) : DateTime.MaxValue;
        }

        public RangeType Type { get; private set; }

        public DateTime DateFrom { get; private set; }

        public DateTime DateTo { get; private set; }

        /// <summary>
        /// Следующий из типовых периодов: день - неделя - месяц - день.
        /// </summary>
        public DateRange Next(DateTime today)
        {
            switch (Type)
            {
                case RangeType.Day:
                    return new DateRange(RangeType.Week, today);
                case RangeType.Week:
                    return new DateRange(RangeType.Month, today);
                default:
                    return new DateRange(RangeType.Day, today);
            }
        }

        private static DateTime EndOfDay(DateTime date)
        {
            // For example, 23:59:59.9999999 of the given day, so a "<= DateTo" test covers the
            // whole day.
            return date.Date.AddDays(1).AddTicks(-1);
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}",
                                 DateFrom == DateTime.MinValue ? "..." : DateFrom.ToString("dd.MM.yyyy"),
                                 DateTo == DateTime.MaxValue ? "..." : DateTo.ToString("dd.MM.yyyy"));
        }
    }
}
