/*
 * Splits a timestamp into invariant-culture date text and 12-hour time with an AM/PM marker. Null,
 * DateTime.MinValue or a blank string leaves both empty; a non-blank string goes through
 * DateTime.Parse, which throws on unreadable text.
 */
using System;
using System.Globalization;


namespace ZentaNor.LDService.Dashboard.Models
{
  public class DateAndTime
  {
    public DateAndTime(DateTime? dateTime)
    {
      if (dateTime != null && dateTime.Value != DateTime.MinValue)
      {
        InitializeDateAndTime(dateTime.Value);
      }
    }

    public DateAndTime(string dateAndTimeIso)
    {
      if (!string.IsNullOrWhiteSpace(dateAndTimeIso))
      {
        InitializeDateAndTime(DateTime.Parse(dateAndTimeIso));
      }
    }
    
    public string Date { get; private set; } = string.Empty;

    public string Time { get; private set; } = string.Empty;

    private void InitializeDateAndTime(DateTime date)
    {
      Date = date.ToString("d MMM yyyy", CultureInfo.InvariantCulture);
      Time = date.ToString("hh:mm tt", CultureInfo.InvariantCulture);
    }
  }
}
