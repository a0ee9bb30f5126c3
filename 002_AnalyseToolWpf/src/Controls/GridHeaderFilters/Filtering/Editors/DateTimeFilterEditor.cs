using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;
using AnalyseToolWpf.DataObjects;
using System;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors
{
    public sealed class DateTimeFilterEditor : ViewModelBase, IFilterEditor
    {
        public bool UseRange
        {
            get;
            set { field = value; OnPropertyChanged(nameof(UseRange)); OnPropertyChanged(nameof(IsToEnabled)); }
        }

        public bool IsToEnabled => UseRange;

        public DateTime? FromDate
        {
            get;
            set { field = value; OnPropertyChanged(nameof(FromDate)); }
        }

        public DateTime? FromTime
        {
            get;
            set { field = value; OnPropertyChanged(nameof(FromTime)); }
        }

        public DateTime? ToDate
        {
            get;
            set { field = value; OnPropertyChanged(nameof(ToDate)); }
        }

        public DateTime? ToTime
        {
            get;
            set { field = value; OnPropertyChanged(nameof(ToTime)); }
        }

        public bool AppliedUseRange
        {
            get;
            private set { field = value; OnPropertyChanged(nameof(AppliedUseRange)); }
        }

        public DateTime? AppliedFrom
        {
            get;
            private set { field = value; OnPropertyChanged(nameof(AppliedFrom)); OnPropertyChanged(nameof(IsActive)); }
        }

        public DateTime? AppliedTo
        {
            get;
            private set { field = value; OnPropertyChanged(nameof(AppliedTo)); OnPropertyChanged(nameof(IsActive)); }
        }

        /// <summary>
        /// A To bound alone counts only in range mode, since the exact mode ignores To.
        /// </summary>
        public bool IsActive => AppliedFrom.HasValue || (AppliedUseRange && AppliedTo.HasValue);

        /// <summary>
        /// Combines a calendar date and a time-of-day into one timestamp. A
        /// date with no time is pinned to the day's start (00:00:00).
        /// Returns null when the date itself is unset.
        /// </summary>
        private static DateTime? BuildFrom(DateTime? date, DateTime? time)
        {
            if (!date.HasValue) return null;

            var t = time.HasValue ? time.Value.TimeOfDay : TimeSpan.Zero;

            return date.Value.Date + t;
        }

        /// <summary>
        /// Combines a calendar date and a time-of-day into an end-of-day
        /// timestamp: a date with no time runs to the very end of that day
        /// (23:59:59.9999999), so "from A to B" with a date-only To still
        /// includes everything dated B. With a time, it is that exact moment.
        /// Returns null when the date itself is unset.
        /// </summary>
        private static DateTime? BuildTo(DateTime? date, DateTime? time)
        {
            if (!date.HasValue) return null;

            if (!time.HasValue)
                return date.Value.Date.AddDays(1).AddTicks(-1);

            return date.Value.Date + time.Value.TimeOfDay;
        }

        public void Apply()
        {
            // Nothing usable was entered, so the applied state is reset and the filter becomes
            // inactive.
            if (!FromDate.HasValue && !(UseRange && ToDate.HasValue))
            {
                AppliedUseRange = false;
                AppliedFrom = null;
                AppliedTo = null;

                return;
            }

            // An exact date with no time is turned into a whole-day range, so it matches any time
            // on that day instead of midnight only.
            if (!UseRange && FromDate.HasValue && !FromTime.HasValue)
            {
                AppliedUseRange = true;
                AppliedFrom = FromDate.Value.Date;
                AppliedTo = FromDate.Value.Date.AddDays(1).AddTicks(-1);
            }
            else if (!UseRange)
            {
                AppliedUseRange = false;
                AppliedFrom = BuildFrom(FromDate, FromTime);
                AppliedTo = null;
            }
            else
            {
                AppliedUseRange = true;

                var from = BuildFrom(FromDate, FromTime);
                var to = BuildTo(ToDate, ToTime);

                // Reversed bounds are swapped, so 10 March to 1 March filters 1 March to 10 March.
                if (from.HasValue && to.HasValue && to.Value < from.Value)
                {
                    (from, to) = (BuildFrom(ToDate, ToTime), BuildTo(FromDate, FromTime));
                }

                AppliedFrom = from;
                AppliedTo = to;
            }
        }

        public void Clear()
        {
            // The editor input is reset along with the applied state, so reopening the popup shows
            // empty fields.
            UseRange = false;
            FromDate = null;
            FromTime = null;
            ToDate = null;
            ToTime = null;

            AppliedUseRange = false;
            AppliedFrom = null;
            AppliedTo = null;
        }
    }
}
