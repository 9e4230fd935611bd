/*
 * Sorts notification view models into nine date buckets, each a filter over the same source list
 * that picks items by how many days old they are: today (zero or less), yesterday, five days named
 * by weekday, last week (7 to 13) and older (14 or more). A one-second timer compares today's date
 * with the date of the last reset, and when the day changes it renames the weekday headers and
 * resets the source.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public class GroupedByDateNotificationsViewModel : ReactiveUI.ReactiveList<NotificationsFilterViewModel>
  {
    private readonly ReactiveUI.IReactiveList<DocumentVersionNotificationViewModel> source;
    private readonly IDateTimeHelper dateTimeHelper;
    private DateTime lastResetDate;
    
    public GroupedByDateNotificationsViewModel(ReactiveUI.IReactiveList<DocumentVersionNotificationViewModel> source, IExceptionLogger exceptionLogger, IDateTimeHelper dateTimeHelper)
    {
      this.dateTimeHelper = dateTimeHelper;
      this.source = source;
      // Must be set before the loop, because GetDayOfWeek reads it to build headers.
      lastResetDate = dateTimeHelper.Today;
      
      Add(new NotificationsFilterViewModel(Properties.Resources.OrderByDateToday.ToUpper(), diff => diff <= 0, source, dateTimeHelper));
      Add(new NotificationsFilterViewModel(Properties.Resources.OrderByDateYesterday.ToUpper(), diff => diff == 1, source, dateTimeHelper));
      for (var i = 2; i < 7; i++)
      {
        // A for loop shares one i across iterations, so each lambda needs its own copy.
        var daysBeforeToday = i;
        // If today is Friday, i = 2 gives WEDNESDAY.
        Add(new NotificationsFilterViewModel(GetDayOfWeek(daysBeforeToday), diff => diff == daysBeforeToday, source, dateTimeHelper));
      }

      Add(new NotificationsFilterViewModel(Properties.Resources.OrderByDateLastWeek.ToUpper(), diff => 7 <= diff && diff < 14, source, dateTimeHelper));
      Add(new NotificationsFilterViewModel(Properties.Resources.OrderByDateOlderThanTwoWeeks.ToUpper(), diff => 14 <= diff, source, dateTimeHelper));

      Observable.Timer(DateTimeOffset.Now, TimeSpan.FromSeconds(1)).Where(_ => lastResetDate != dateTimeHelper.Today).SubscribeUISafe(_ => ResetFilters(), exceptionLogger);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private string GetDayOfWeek(int daysBeforeToday) 
      => lastResetDate.AddDays(-daysBeforeToday).DayOfWeek.ToString().ToUpper();

    private void ResetFilters() 
    {
      lastResetDate = dateTimeHelper.Today;
      // Indices 2 to 6 hold the weekday filters; the other four headers never change.
      for (var i = 2; i < 7; i++) 
        this[i].Header = GetDayOfWeek(i);
      source.Reset();
    }
  }
}
