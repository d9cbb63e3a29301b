/*
 * Renders one month as a box-drawn text grid: a top border, a centred month-and-year title,
 * abbreviated weekday names rotated to the chosen first day, one row per week, and a bottom
 * border. The constructor fixes one cell width for every column. Render gets a flat list of cell
 * strings from GenerateCalendarForMonth and prints it seven cells to a row.
 */
using System.Globalization;
using System.Text;

namespace ModuleCore.Calendar;

public sealed class CalendarGenerator
{
    public const string DefaultMarkedOffSymbol = "x";
    public const DayOfWeek DefaultStartOfWeek = DayOfWeek.Monday;
    private readonly string _rolloverDaySymbol = "";
    private readonly string _markedOffSymbol;
    private readonly DayOfWeek _startOfWeek;
    private readonly List<string> _daysOfWeekLookup;

    private readonly int _dayWidth;
    private readonly CultureInfo _cultureInfo;

    /// <summary>
    /// Null arguments take the defaults. The culture is captured here and is used for both the day
    /// names and the title.
    /// </summary>
    public CalendarGenerator(string? markedDaySymbol = default, DayOfWeek? startOfWeek = default)
    {
        _markedOffSymbol = markedDaySymbol ?? DefaultMarkedOffSymbol;
        _startOfWeek = startOfWeek ?? DefaultStartOfWeek;

        // Generate lookup of days of week, which are suitably minimised
        _daysOfWeekLookup = new List<string>(7);
        _dayWidth = _markedOffSymbol.Length;

        _cultureInfo = CultureInfo.CurrentCulture;
        // The lookup is filled in DayOfWeek order from Sunday, so its index equals (int)DayOfWeek.
        // The width becomes the longest of the symbol and the names, e.g. 3, and then 5 after
        // padding.
        for (int i = 0; i <= 6; i++)
        {
            var dayOfWeekName = _cultureInfo.DateTimeFormat.GetAbbreviatedDayName((DayOfWeek)i);
            if (dayOfWeekName.Length > _dayWidth)
            {
                _dayWidth = dayOfWeekName.Length;
            }
            _daysOfWeekLookup.Add(dayOfWeekName);
        }

        // For padding
        _dayWidth += 2;
    }

    public string Render(DateTime month, DateTime? todayOverride = default)
    {
        var sb = new StringBuilder();
        GenerateHeader(sb, month);

        var calendar = GenerateCalendarForMonth(month,
                                                _markedOffSymbol,
                                                _startOfWeek,
                                                _rolloverDaySymbol,
                                                todayOverride ?? DateTime.Now);

        // Cells are read at j + i*7 and right-aligned in _dayWidth - 1 characters, followed by "
        // │". This matches the width of each border segment.
        for (int i = 0; i < calendar.WeeksInMonth; i++)
        {
            sb.Append("│");
            for (int j = 0; j < 7; j++)
            {
                var dayIndex = j + (i * 7);
                sb.Append(calendar.Calendar[dayIndex].PadLeft(_dayWidth - 1));
                sb.Append(" │");
            }
            sb.AppendLine();
        }

        // The returned string ends after the bottom border, with no newline.
        GenerateSpacer(sb, "└", "─", "┴", "┘", true);

        return sb.ToString();
    }

    private void GenerateHeader(StringBuilder sb, DateTime month)
    {
        GenerateSpacer(sb, "┌", "─", "─", "┐");

        var monthName = month.ToString("MMMM yyyy", _cultureInfo);
        // The inner title width is 7 cells plus 6 separators, which is headerWidth - 1. With width
        // 5 and a ten-character title, headerWidth is 42, start is 26 and end is 16, giving 26 +
        // 15 characters = 41.
        var headerWidth = (_dayWidth * 7) + 7;
        var padding = (
            start: (int)Math.Floor((headerWidth / 2d) + (monthName.Length / 2d)),
            end: (int)Math.Ceiling((headerWidth / 2d) - (monthName.Length / 2d))
        );
        sb.Append("│")
            .Append(monthName.PadLeft(padding.start))
            .AppendLine("│".PadLeft(padding.end));

        GenerateSpacer(sb, "├", "─", "┬", "┤");

        var currentConsideredDayIndex = 0;
        do
        {
            // With Monday (1) as the start, positions 0..5 give Monday..Saturday, and (6+1)%7 = 0
            // gives Sunday.
            var dayIndex = (currentConsideredDayIndex + ((int)_startOfWeek)) % 7;
            var dayOfWeekName = _daysOfWeekLookup[dayIndex];
            sb.Append($"│ {dayOfWeekName.PadLeft(_dayWidth - 2)} ");
            currentConsideredDayIndex++;
        } while (currentConsideredDayIndex < 7);

        sb.AppendLine("│");

        GenerateSpacer(sb, "├", "─", "┼", "┤");
    }

    private void GenerateSpacer(StringBuilder sb, string leftCap, string padder, string separator, string rightCap, bool noNewLine = false)
    {
        sb.Append(leftCap);
        for (var j = 0; j < 7; j++)
        {
            for (var i = 0; i < _dayWidth; i++)
            {
                sb.Append(padder);
            }

            if (j < 6)
            {
                sb.Append(separator);
            }
        }
        if (noNewLine)
        {
            sb.Append(rightCap);
        }
        else
        {
            sb.AppendLine(rightCap);
        }
    }

    private MonthCalendar GenerateCalendarForMonth(DateTime month, string markedOffSymbol, DayOfWeek calendarStartOfWeek, string rolloverDaySymbol, DateTime today)
    {
        var monthStart = new DateTime(month.Year, month.Month, 1);

        // Counts the leading filler cells, wrapping across Sunday. With a Monday start, a month
        // beginning on Wednesday gives 2, and one beginning on Sunday gives 7 - (1 - 0) = 6.
        var startPadding = monthStart.DayOfWeek >= calendarStartOfWeek
            ? monthStart.DayOfWeek - calendarStartOfWeek
            : 7 - (calendarStartOfWeek - monthStart.DayOfWeek);

        var daysInMonth = DateTime.DaysInMonth(month.Year, month.Month);

        var calendarDays = daysInMonth + startPadding;
        // Rounds up to whole weeks: 31 days plus 6 filler cells is 37, and 37 % 7 = 2, so 5 more
        // are added, giving 42 cells and 6 weeks.
        var endPadding = (calendarDays % 7) != 0 ? 7 - (calendarDays % 7) : 0;
        calendarDays += endPadding;

        var weeksInMonth = calendarDays / 7;

        var calendar = new List<string>();

        // Pad front of calendar
        for (int i = 0; i < startPadding; i++)
        {
            calendar.Add(rolloverDaySymbol);
        }

        // Only in today's month are days before today's day replaced by the symbol. Today and
        // later days keep their numbers.
        var isActiveMonth = today.Year == month.Year && today.Month == month.Month;
        for (int i = 1; i < daysInMonth + 1; i++)
        {
            if (isActiveMonth && i < today.Day)
            {
                calendar.Add(markedOffSymbol);
            }
            else
            {
                calendar.Add($"{i}");
            }
        }

        // Pad back part of the calender
        for (int i = 0; i < endPadding; i++)
        {
            calendar.Add(rolloverDaySymbol);
        }

        return new MonthCalendar { Calendar = calendar, WeeksInMonth = weeksInMonth };
    }
}

/// <summary>
/// Cells are stored week by week, WeeksInMonth * 7 in all.
/// </summary>
public class MonthCalendar
{
    public int WeeksInMonth { get; set; }
    public List<string> Calendar { get; set; } = new List<string>();
    public MonthCalendar()
    {

    }
}
