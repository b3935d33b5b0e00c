// Stand-in for the client's string key constants (part of the host program): the keys that the
// opportunity gadgets look up, each the key of its text in the strings file.
namespace PELDEBEX.Client.Language
{
    public static partial class LanguageID
    {
        public const string MODULE_LABEL_DASHBOARD_SELECTALL = "Module.Label.Dashboard.SelectAll";
        public const string GENERIC_LABEL_ALLDATES = "Generic.Label.AllDates";
        public const string GENERIC_DATERANGE_ALL = "Generic.DateRange.All";
        public const string GENERIC_DATERANGE_WEEK2 = "Generic.DateRange.Week2";
        public const string GENERIC_DATERANGE_MONTH1 = "Generic.DateRange.Month1";
        public const string GENERIC_DATERANGE_YEAR1 = "Generic.DateRange.Year1";
        public const string GENERIC_LABEL_THISWEEK = "Generic.Label.ThisWeek";
        public const string GENERIC_LABEL_LASTWEEK = "Generic.Label.LastWeek";
        public const string GENERIC_LABEL_THISMONTH = "Generic.Label.ThisMonth";
        public const string GENERIC_LABEL_LAST3MONTH = "Generic.Label.Last3Month";
        public const string GENERIC_LABEL_LAST6MONTH = "Generic.Label.Last6Month";
        public const string GENERIC_LABEL_LAST9MONTH = "Generic.Label.Last9Month";
        public const string GENERIC_LABEL_THISYEAR = "Generic.Label.ThisYear";
        public const string GENERIC_LABEL_LASTYEAR = "Generic.Label.LastYear";
        public const string GENERIC_LABEL_LAST2YEAR = "Generic.Label.Last2Year";
    }
}
