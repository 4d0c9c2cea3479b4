/*
 * Converts between local calendar days and yyyy-MM-dd strings, printed and parsed with the
 * invariant culture, and counts whole days between two such strings.
 */
using System;
using System.Globalization;

/// <summary>
/// 日期工具，日期字符串格式为 yyyy-MM-dd（也用作PlayerPrefs的key）
/// </summary>
public static class DateUtils
{
    private const string DATE_FORMAT = "yyyy-MM-dd";

    public static string GetDateToday()
    {
        return GetDateTodayBeforeOrAfter(0);
    }

    /// <summary>
    /// 今天前后days天的日期，负数为之前
    /// </summary>
    public static string GetDateTodayBeforeOrAfter(int days)
    {
        // .Date drops the time of day, so the result depends only on the local calendar day and is
        // negative-safe for any days offset.
        return DateTime.Now.Date.AddDays(days).ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// from到to相差的天数，格式不对时返回0
    /// </summary>
    public static int diffDay(string from, string to)
    {
        DateTime fromDate;
        DateTime toDate;
        if (!DateTime.TryParseExact(from, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out fromDate)
            || !DateTime.TryParseExact(to, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out toDate))
        {
            // Null input also lands here, so a result of 0 cannot tell bad input apart from two
            // equal dates.
            return 0;
        }

        return (toDate - fromDate).Days;
    }
}
