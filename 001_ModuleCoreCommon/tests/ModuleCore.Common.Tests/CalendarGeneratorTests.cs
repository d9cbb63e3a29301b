/*
 * Tests for CalendarGenerator read week rows back through Cells, which splits a rendered line on
 * the box-drawing bar. They check how the start-of-week setting shifts the first row and which
 * days of today's month get the marker.
 */
using ModuleCore.Calendar;

namespace ModuleCore.Common.Tests;

public class CalendarGeneratorTests
{
    // The trimmed cells of one week row of a rendered calendar.
    private static string[] Cells(string calendar, int row) =>
        calendar.Split(Environment.NewLine)[5 + row].Split('│', StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToArray();

    [Fact]
    public void StartOfWeekShiftsTheFirstRow()
    {
        var march = new DateTime(2026, 3, 15); // 1 March 2026 is a Sunday

        // 1 March 2026 lands in the last cell, so the default week starts on Monday.
        Assert.Equal(["", "", "", "", "", "", "1"], Cells(new CalendarGenerator().Render(march), 0));
        Assert.Equal(["1", "2", "3", "4", "5", "6", "7"], Cells(new CalendarGenerator(startOfWeek: DayOfWeek.Sunday).Render(march), 0));
    }

    [Fact]
    public void MarksOnlyDaysBeforeTodayInTodaysMonth()
    {
        var generator = new CalendarGenerator("--", DayOfWeek.Sunday);
        var march = new DateTime(2026, 3, 1);
        var ninthOfMarch = generator.Render(march, new DateTime(2026, 3, 9));

        Assert.Equal(["--", "--", "--", "--", "--", "--", "--"], Cells(ninthOfMarch, 0));
        // The ninth is today, so only the eighth is marked in this row.
        Assert.Equal(["--", "9", "10", "11", "12", "13", "14"], Cells(ninthOfMarch, 1));
        // Today falls in another year, so nothing in this March is marked.
        Assert.Equal(["8", "9", "10", "11", "12", "13", "14"], Cells(generator.Render(march, new DateTime(2027, 3, 9)), 1));
    }
}
