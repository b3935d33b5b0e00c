/*
 * Declares named date periods and a service contract that turns one period into a list of date
 * ranges and merges a list of ranges into one.
 */
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.Client.Dashboard.Gadget
{
    public enum DateTimeInformation
    {
        AllDates,
        ThisWeek,
        LastTwoWeeks,
        ThisMonth,
        LastThreeMonths,
        LastSixMonths,
        LastNineMonths,
        ThisQuarter,
        LastQuarter,
        LastTwoQuarter,
        LastThreeQuarter,
        LastYearQuarter,
        LastTwoYearQuarter,
        ThisYear,
        LastYear,
        LastTwoYears,
    }

    public interface IDateRangeCreateService
    {
        /// <summary>
        /// The result is a list, so a single period may yield several ranges.
        /// </summary>
        IList<DateRange> GetDataRange(DateTimeInformation dateTimeInformation);

        DateRange Combine(IList<DateRange> dateRanges);
    }
}
