/*
 * Implements Get-Calendar, which renders a month calendar as text and writes it as one string per
 * line. BeginProcessing runs first and fixes the shared state: it builds the CalendarGenerator
 * from the marked-day symbol and week start, and picks the date to show (now by default). If
 * AlignRight is set, it also picks the left padding width. ProcessRecord then renders that date,
 * splits the text into lines and pads each line to that width.
 */
using System.Globalization;
using System.Management.Automation;
using ModuleCore.Calendar;

namespace PowershellModule.Calendar;

[Cmdlet(VerbsCommon.Get, Noun)]
public class GetCalendarCommand : PSCmdlet
{
    private const string Noun = "Calendar";
    public const string FullName = $"{VerbsCommon.Get}-{Noun}";

    [Parameter(Mandatory = false, Position = 0)]
    public string Date { get; set; }
    
    [Parameter(Mandatory = false, Position = 1)]
    public string MarkedDaySymbol { get; set; }
    
    [Parameter(Mandatory = false, Position = 2)]
    [ValidateSet(nameof(DayOfWeek.Sunday), nameof(DayOfWeek.Monday), nameof(DayOfWeek.Tuesday), nameof(DayOfWeek.Wednesday), nameof(DayOfWeek.Thursday), nameof(DayOfWeek.Friday), nameof(DayOfWeek.Saturday))]
    public string StartOfWeek { get; set; }
    
    [Parameter(Mandatory = false, Position = 3)]
    public SwitchParameter AlignRight { get; set; }

    private CalendarGenerator _calendar = null;
    private DateTime _dateToRender = DateTime.Now;
    private int _leftPadding = 0;
    
    protected override void BeginProcessing()
    {
        _calendar = new CalendarGenerator(MarkedDaySymbol, DayOfWeekFromString(StartOfWeek));
        
        if (!string.IsNullOrWhiteSpace(Date))
        {
            // Each culture date pattern is tried in turn, and a null provider means the current
            // culture. Text that matches none of the patterns throws FormatException, so the
            // cmdlet stops before anything is rendered.
            _dateToRender = DateTime.ParseExact(Date, CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns(), null, DateTimeStyles.None);
        }

        if (AlignRight)
        {
            // Every line is later padded out to the full window width, which pushes its text to
            // the right edge. A line longer than the width is left as it is.
            _leftPadding = Host.UI.RawUI.WindowSize.Width;
        }
    }

    /// <summary>
    /// A null or unmatched value falls back to Monday, so leaving StartOfWeek out starts weeks on
    /// Monday.
    /// </summary>
    private static DayOfWeek DayOfWeekFromString(string dayOfWeek)
    {
        if (dayOfWeek is null)
        {
            return DayOfWeek.Monday;
        }
        
        return dayOfWeek.ToLowerInvariant() switch
        {
            { } s when string.Equals(s, nameof(DayOfWeek.Sunday), StringComparison.OrdinalIgnoreCase) => DayOfWeek.Sunday,
            { } s when string.Equals(s, nameof(DayOfWeek.Monday), StringComparison.OrdinalIgnoreCase) => DayOfWeek.Monday,
            { } s when string.Equals(s, nameof(DayOfWeek.Tuesday), StringComparison.OrdinalIgnoreCase) => DayOfWeek.Tuesday,
            { } s when string.Equals(s, nameof(DayOfWeek.Wednesday), StringComparison.OrdinalIgnoreCase) => DayOfWeek.Wednesday,
            { } s when string.Equals(s, nameof(DayOfWeek.Thursday), StringComparison.OrdinalIgnoreCase) => DayOfWeek.Thursday,
            { } s when string.Equals(s, nameof(DayOfWeek.Friday), StringComparison.OrdinalIgnoreCase) => DayOfWeek.Friday,
            { } s when string.Equals(s, nameof(DayOfWeek.Saturday), StringComparison.OrdinalIgnoreCase) => DayOfWeek.Saturday,
            _ => DayOfWeek.Monday
        };
    }
    
    protected override void ProcessRecord()
    {
        var cal = _calendar.Render(_dateToRender);

        OutputCalendar(cal);
        
        
        base.ProcessRecord();
    }

    /// <summary>
    /// Splitting on Environment.NewLine gives one entry per line. If the text ends with a newline,
    /// the last entry is empty and is written as a blank padded line.
    /// </summary>
    private void OutputCalendarStringSplit(string calendar)
    {
        var lines = calendar.Split(Environment.NewLine);
        
        foreach (var line in lines)
        {
            WriteObject(line.PadLeft(_leftPadding));
        }
    }
    
    /// <summary>
    /// The text is treated as a grid of equal-length lines, each ended by Environment.NewLine. The
    /// line count is the total length divided by the first line's length: eight 20-char lines with
    /// "\n" give 168 / 20 = 8.
    /// </summary>
    private void OutputCalendar(ReadOnlySpan<char> calendar)
    {
        var lineEndingIndex = calendar.IndexOf(Environment.NewLine, StringComparison.Ordinal);
        var numberLines = calendar.Length / lineEndingIndex;
        var lineLengthWithNewLine = lineEndingIndex + Environment.NewLine.Length;
        
        for (var i = 0; i < numberLines; i++)
        {
            var lineStart = i * lineLengthWithNewLine;
            var lineEnd = lineStart + lineEndingIndex;
            
            ReadOnlySpan<char> line = calendar[lineStart..lineEnd];
            
            WriteObject(line.ToString().PadLeft(_leftPadding));
        }
    }
}
