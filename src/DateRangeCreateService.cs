/*
 * Builds lists of date ranges for the dashboard's period choices. A static table maps each
 * DateTimeInformation value to a factory, and GetDataRange runs the matching one. The month,
 * quarter and year factories share one pattern: they walk from the oldest period to the newest,
 * cut any period that runs past tomorrow's midnight, convert the local bounds to UTC and label
 * each range. Combine then merges such a list into one span from the first start to the last end.
 */
using System.Data.SqlTypes;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.Client.Dashboard.Gadget;

public class DateRangeCreateService : IDateRangeCreateService
{
	/// <summary>
	/// Maps each choice to its factory; a value missing from this table makes the indexer in
	/// GetDataRange throw KeyNotFoundException.
	/// </summary>
	private static readonly IDictionary<DateTimeInformation, Func<IList<DateRange>>> m_dateRangeCreate
		= new Dictionary<DateTimeInformation, Func<IList<DateRange>>>()
		{
			[DateTimeInformation.AllDates] = CreateAllDatesTime,
			[DateTimeInformation.ThisWeek] = CreateThisWeekTime,
			[DateTimeInformation.LastTwoWeeks] = CreateLastTwoWeeksTime,
			[DateTimeInformation.ThisMonth] = CreateThisMonthTime,
			[DateTimeInformation.LastThreeMonths] = CreateLastThreeMonthTime,
			[DateTimeInformation.LastSixMonths] = CreateLastSixMonthTime,
			[DateTimeInformation.LastNineMonths] = CreateLastNineMonthTime,
			[DateTimeInformation.ThisQuarter] = CreateThisQuarterTime,
			[DateTimeInformation.LastQuarter] = CreateLastQuarterTime,
			[DateTimeInformation.LastTwoQuarter] = CreateLastTwoQuarterTime,
			[DateTimeInformation.LastThreeQuarter] = CreateLastThreeQuarterTime,
			[DateTimeInformation.LastYearQuarter] = CreateLastYearQuarterTime,
			[DateTimeInformation.LastTwoYearQuarter] = CreateLastTwoYearQuarterTime,
			[DateTimeInformation.ThisYear] = CreateThisYearTime,
			[DateTimeInformation.LastYear] = CreateLastYearTime,
			[DateTimeInformation.LastTwoYears] = CreateLastTwoYearsTime,
		};

	public IList<DateRange> GetDataRange(DateTimeInformation dateTimeInformation)
	{
		return m_dateRangeCreate[dateTimeInformation].Invoke();
	}

	public DateRange? Combine(IList<DateRange>? dateRanges)
	{
		if (dateRanges is null || dateRanges.Count == 0)
		{
			return null;
		}
		else
		{
			// Relies on the list being in time order, oldest first, which is how every factory
			// here builds it; any gaps between items fall inside the merged span, and the span has
			// an empty label.
			return new DateRange(dateRanges[0].Start, dateRanges[dateRanges.Count - 1].End, string.Empty);
		}
	}

	private static IList<DateRange> CreateAllDatesTime()
	{
		// Starts at the lowest value SqlDateTime accepts, 1 January 1753, so the bound is valid
		// for a database datetime column; unlike the other factories, the bounds here are not
		// converted to UTC.
		var start = SqlDateTime.MinValue.Value;
		var end = new DateTime(9999, 12, 1);

		var allDataRange = new DateRange(start, end, start.ToString("Y"));

		return new List<DateRange>([allDataRange]);
	}

	private static IList<DateRange> CreateThisWeekTime()
	{
		var currentTime = DateTime.Today;
		// Turns DayOfWeek, where Sunday is 0, into days since Monday: Sunday gives (0+6)%7 = 6 and
		// Wednesday gives (3+6)%7 = 2, so weeks start on Monday.
		var day = ((int)(currentTime.DayOfWeek) + 6) % 7;
		var start = currentTime.AddDays(-day);
		// The end is the exclusive midnight after today, so all of today is included.
		var end = currentTime.AddDays(1);

		var weekData = new DateRange(start.ToUniversalTime(), end.ToUniversalTime(), LanguageService.GetString("Module.Dashboard.Date.ThisWeek"));

		return new List<DateRange>([weekData]);
	}

	private static IList<DateRange> CreateLastTwoWeeksTime()
	{
		var dateDatas = new List<DateRange>();

		var currentTime = DateTime.Today;
		var day = ((int)(currentTime.DayOfWeek) + 6) % 7;

		// Covers the two full weeks before the current week: if this week began on Monday the
		// 15th, the ranges are the 1st to the 8th and the 8th to the 15th, with exclusive ends,
		// and the current week is left out.
		var start = currentTime.AddDays(-day).AddDays(-14);
		var end = currentTime.AddDays(-day).AddDays(-7);

		var earlierWeek = new DateRange(start.ToUniversalTime(), end.ToUniversalTime(), LanguageService.GetString(
			"Module.Dashboard.Date.LastWeek"));

		dateDatas.Add(earlierWeek);

		start = currentTime.AddDays(-day).AddDays(-7);
		end = currentTime.AddDays(-day);

		var laterWeek = new DateRange(start.ToUniversalTime(), end.ToUniversalTime(),
			LanguageService.GetString("Module.Dashboard.Date.ThisTwoWeek"));

		dateDatas.Add(laterWeek);

		return dateDatas;
	}

	private static IList<DateRange> CreateThisMonthTime()
	{
		return CreateMonthTime(true, 1);
	}

	private static IList<DateRange> CreateLastThreeMonthTime()
	{
		return CreateMonthTime(false, 3);
	}

	private static IList<DateRange> CreateLastSixMonthTime()
	{
		return CreateMonthTime(false, 6);
	}

	private static IList<DateRange> CreateLastNineMonthTime()
	{
		return CreateMonthTime(false, 9);
	}

	private static IList<DateRange> CreateThisQuarterTime()
	{
		return CreateQuarterTime(true, 1);
	}

	private static IList<DateRange> CreateLastQuarterTime()
	{
		return CreateQuarterTime(false, 1);
	}

	private static IList<DateRange> CreateLastTwoQuarterTime()
	{
		return CreateQuarterTime(false, 2);
	}

	private static IList<DateRange> CreateLastThreeQuarterTime()
	{
		return CreateQuarterTime(false, 3);
	}

	private static IList<DateRange> CreateLastYearQuarterTime()
	{
		// Anchors at 1 January of this year, so four quarters without the current one are exactly
		// the four quarters of last year, and none of them needs cutting.
		return CreateQuarterTime(false, 4, new DateTime(DateTime.Now.Year, 1, 1));
	}

	private static IList<DateRange> CreateLastTwoYearQuarterTime()
	{
		// Uses the same anchor with eight quarters, which covers both previous years in full.
		return CreateQuarterTime(false, 8, new DateTime(DateTime.Now.Year, 1, 1));
	}

	private static IList<DateRange> CreateThisYearTime()
	{
		return CreateYearTime(true, 1);
	}

	private static IList<DateRange> CreateLastYearTime()
	{
		return CreateYearTime(false, 1);
	}

	private static IList<DateRange> CreateLastTwoYearsTime()
	{
		return CreateYearTime(false, 2);
	}

	private static IList<DateRange> CreateMonthTime(bool includeThisMonth, int monthNumber)
	{
		IList<DateRange> dataRanges = [];

		var currentTime = DateTime.Today;
		// With includeThisMonth the loop runs offsets monthNumber-1 down to 0, otherwise
		// monthNumber down to 1; for example, (false, 3) in May yields February, March and April,
		// oldest first.
		var steps = includeThisMonth == true ? monthNumber - 1 : monthNumber;
		var step = includeThisMonth == true ? 0 : 1;

		for (var i = steps; i >= step; i--)
		{
			var timeNow = currentTime.AddMonths(-i);

			var start = new DateTime(timeNow.Year, timeNow.Month, 1);

			// Gives the first day of the next month as an exclusive end: 1 February plus the 29
			// days of a leap-year February gives 1 March.
			var end = new DateTime(timeNow.Year, timeNow.Month, 1).AddDays(DateTime.DaysInMonth(timeNow.Year, timeNow.Month));

			// Only the current month can run past tomorrow; cutting it there keeps the range from
			// reaching into the future.
			if (end > currentTime.AddDays(1))
			{
				end = currentTime.AddDays(1);
			}

			var monthData = new DateRange(start.ToUniversalTime(), end.ToUniversalTime(), start.ToString("Y"));

			dataRanges.Add(monthData);
		}

		return dataRanges;
	}

	private static IList<DateRange> CreateQuarterTime(bool includeNow, int quarterNum, DateTime? dateTime = null)
	{
		IList<DateRange> dateRanges = [];

		var currentTime = dateTime.HasValue ? dateTime.Value.Date : DateTime.Today;

		// Rounds the month down to the first month of its quarter: August gives (8-1)/3*3+1 = 7,
		// which is July.
		var startMonth = (currentTime.Month - 1) / 3 * 3 + 1;
		var start = new DateTime(currentTime.Year, startMonth, 1);

		var steps = includeNow ? quarterNum - 1 : quarterNum;
		var step = includeNow ? 0 : 1;

		for (var i = steps; i >= step; i--)
		{
			// Steps back whole quarters from the start of the current quarter; AddMonths crosses
			// year boundaries, so three quarters before July gives October of the previous year.
			var startTime = start.AddMonths(-3 * i);
			var endTime = startTime.AddMonths(3);
			var quarter = (startTime.Month - 1) / 3 + 1;

			if (endTime > currentTime.AddDays(1))
			{
				endTime = currentTime.AddDays(1);
			}

			// The quarter number is put into the format string, so for April 2024 the pattern
			// "yyyy \Q2" renders "2024 Q2".
			var dataRange = new DateRange(startTime.ToUniversalTime(), endTime.ToUniversalTime(), startTime.ToString(string.Format("yyyy \\Q{0}", quarter)));

			dateRanges.Add(dataRange);
		}

		return dateRanges;
	}

	private static IList<DateRange> CreateYearTime(bool includeThisYear, int yearNumber)
	{
		IList<DateRange> dateRanges = [];

		var currentTime = DateTime.Today;

		// Same offset scheme as the months: (false, 2) in year N yields N-2 and N-1, while (true,
		// 1) runs from 1 January to tomorrow's midnight.
		var steps = includeThisYear == true ? yearNumber - 1 : yearNumber;
		var step = includeThisYear == true ? 0 : 1;

		for (var i = steps; i >= step; i--)
		{
			var start = new DateTime(currentTime.Year - i, 1, 1);
			var end = new DateTime(currentTime.Year - i + 1, 1, 1);

			if (end > currentTime.AddDays(1))
			{
				end = currentTime.AddDays(1);
			}

			var dataRange = new DateRange(start.ToUniversalTime(), end.ToUniversalTime(), start.ToString("yyyy"));

			dateRanges.Add(dataRange);
		}

		return dateRanges;
	}
}
