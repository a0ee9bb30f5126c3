/*
 * Converts MES text codes and counter values into the UnitResult, BuildType and OrderStepFlowType
 * enums, and escapes text for SQL LIKE patterns. QueryResult records a start time at construction
 * and an end time on request to measure query duration. QuerySettings and QueryPage carry query
 * options with defaults.
 */
using System;

namespace AnalyseToolQueryExtension.Objects
{
    public static class Converters
    {
        /// <summary>
        /// Matching ignores case and accepts either the full word or its first letter; anything
        /// else gives None. A null input throws on ToUpper.
        /// </summary>
        public static UnitResult StringToUnitResult(string unitState)
        {
            switch (unitState.ToUpper())
            {
                case "PASS":
                    return UnitResult.Pass;
                case "P":
                    return UnitResult.Pass;
                case "FAIL":
                    return UnitResult.Fail;
                case "F":
                    return UnitResult.Fail;
                case "SCRAP":
                    return UnitResult.Scrap;
                case "S":
                    return UnitResult.Scrap;
                // Uses the same "CHACKIN" text that UnitStateToString writes, so the two
                // round-trip; any other spelling maps to None.
                case "CHACKIN":
                    return UnitResult.CheckIn;
                case "C":
                    return UnitResult.CheckIn;
                default:
                    return UnitResult.None;
            }
        }

        /// <summary>
        /// None and unknown values give "", which StringToUnitResult maps back to None.
        /// </summary>
        public static string UnitStateToString(UnitResult unitState)
        {
            switch (unitState)
            {
                case UnitResult.None:
                    return "";
                case UnitResult.Pass:
                    return "PASS";
                case UnitResult.Fail:
                    return "FAIL";
                case UnitResult.Scrap:
                    return "SCRAP";
                case UnitResult.CheckIn:
                    return "CHACKIN";
                default:
                    return "";
            }
        }

        /// <summary>
        /// The first argument not equal to "0" wins, in the order check-in, fail, yield, loss. For
        /// example ("0","1","5","0") gives Fail even though yield is non-zero. The comparison is
        /// exact, so "00" or null counts as non-zero.
        /// </summary>
        public static UnitResult ResArrayToUnitState(string checkIn, string fail, string yield, string loss)
        {
            if (checkIn != "0") return UnitResult.CheckIn;
            if (fail != "0") return UnitResult.Fail;
            if (yield != "0") return UnitResult.Pass;
            if (loss != "0") return UnitResult.Scrap;
            return UnitResult.None;
        }

        /// <summary>
        /// Formats each int and reuses the string rules, so any non-zero value, negatives included,
        /// counts.
        /// </summary>
        public static UnitResult ResArrayToUnitState(int checkIn, int fail, int yield, int loss)
        {
            return ResArrayToUnitState(checkIn.ToString(),fail.ToString(),yield.ToString(),loss.ToString());
        }

        /// <summary>
        /// Matches case-insensitively; unknown text gives None and null throws.
        /// </summary>
        public static BuildType StringToBuildType(string buildType)
        {
            switch (buildType.ToUpper())
            {
                case "PART":
                    return BuildType.Part;
                case "SEMI":
                    return BuildType.Semi;
                default:
                    return BuildType.None;
            }
        }

        /// <summary>
        /// Same pattern: ignores case, unknown gives None, null throws.
        /// </summary>
        public static OrderStepFlowType StringToFlowType(string flowType)
        {
            switch (flowType.ToUpper())
            {
                case "YIELD":
                    return OrderStepFlowType.Yield;
                case "FAIL":
                    return OrderStepFlowType.Fail;
                case "YIELDANDFAIL":
                    return OrderStepFlowType.YieldAndFail;
                default:
                    return OrderStepFlowType.None;
            }
        }

        public static float ToSingle(double value)
        {
            return (float)value;
        }
        /// <summary>
        /// Backslashes are doubled first so the escapes added for % and _ are not doubled again.
        /// For example "a_b%" becomes "a\_b\%". The result only works where the LIKE clause
        /// declares backslash as its escape character.
        /// </summary>
        public static string EscapeLike(string s) => s.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
    }

    public class QueryResult
    {
        public string Name { get; set; } = "GetType";
        public string SessionId { get; set; }

        public string PoolEntry { get; set; }
        public DateTime? StartTime { get; set; } = DateTime.Now;
        public DateTime? EndTime { get; set; } = null;

        public void SetEndTime() => EndTime = DateTime.Now;

        /// <summary>
        /// Is 0 unless both times are set. For example, a start at 10:00:00.000 and an end at
        /// 10:00:01.250 give 1250.
        /// </summary>
        public double GetMs => StartTime.HasValue && EndTime.HasValue ? (EndTime - StartTime).Value.TotalMilliseconds : 0;

        /// <summary>
        /// Gives a zero span when either time is null.
        /// </summary>
        public TimeSpan GetTimeSpan => StartTime == null || EndTime == null? new TimeSpan(): EndTime.Value - StartTime.Value;

        public int InitialCount { get; set; } = 0;
    }

    public class QuerySettings
    {
        public string OrderBy { get; set; } = null;
        public string CustomWhere { get; set; } = null;
        public int ResultCount { get; set; } = 0;
        public int Page { get; set; } = 0;
    }
    

    public class QueryPage
    {
        public int PageIndex { get; set; } = 1;
        public int PageSize { get; set; } = 50;
    }
}
