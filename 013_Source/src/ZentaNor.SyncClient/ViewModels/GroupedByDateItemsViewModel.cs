/*
 * Sorts items into fixed groups by a day difference: 0 or less is today, 1 is yesterday, 2 to 6
 * each get a group named by weekday, 7 to 13 is last week, and 14 or more is older. Weekday
 * headers are worked out from lastResetDate. A timer checks every second whether the date has
 * moved on. If it has, and no group has been removed, the weekday headers are renamed and the
 * source is reset for the new date.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Properties;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

namespace ZentaNor.SyncClient.ViewModels
{
  public class GroupedByDateItemsViewModel : ReactiveList<NdItemsGroupViewModel>
  {
    private readonly IReactiveList<NdItemViewModelBase> source;
    private readonly IDateTimeHelper dateTimeHelper;

    private readonly int allDateGroupsCount;
    private DateTime lastResetDate;

    public GroupedByDateItemsViewModel(IEnumerable<NdItemViewModelBase> source, IExceptionLogger exceptionLogger, IDateTimeHelper dateTimeHelper) : this(new ReactiveList<NdItemViewModelBase>(source), exceptionLogger, dateTimeHelper)
    {
    }

    public GroupedByDateItemsViewModel(IReactiveList<NdItemViewModelBase> source, IExceptionLogger exceptionLogger, IDateTimeHelper dateTimeHelper)
    {
      this.dateTimeHelper = dateTimeHelper;
      this.source = source;

      lastResetDate = dateTimeHelper.Today;

      Add(new NdItemsGroupViewModel(Resources.TodayGroupHeader, diff => diff <= 0, source, dateTimeHelper));
      Add(new NdItemsGroupViewModel(Resources.YesterdayGroupHeader, diff => diff == 1, source, dateTimeHelper));

      for (var i = 2; i < 7; i++)
      {
        // Copies the loop variable for each iteration. A for loop shares i across iterations, so
        // lambdas capturing i directly would all see 7.
        var daysBeforeToday = i;
        Add(new NdItemsGroupViewModel(GetDayOfWeek(daysBeforeToday), diff => diff == daysBeforeToday, source, dateTimeHelper));
      }

      Add(new NdItemsGroupViewModel(Resources.LastWeekGroupHeader, diff => diff >= 7 && diff < 14, source, dateTimeHelper));
      Add(new NdItemsGroupViewModel(Resources.OlderThanTwoWeeksGroupHeader, diff => diff >= 14, source, dateTimeHelper));

      // Stores the full group count so later checks can tell whether any group has since been
      // removed from this list.
      allDateGroupsCount = Count;

      Observable.Timer(DateTimeOffset.Now, TimeSpan.FromSeconds(1)).
        Where(_ => CheckIfFiltersShouldBeReset()).
        SubscribeUISafe(_ => ResetFilters(), exceptionLogger);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private string GetDayOfWeek(int daysBeforeToday)
    {
      // Example: if lastResetDate is a Wednesday, 2 days back gives "Monday". DayOfWeek.ToString
      // returns the enum name, not a resource string.
      return lastResetDate.AddDays(-daysBeforeToday).DayOfWeek.ToString();
    }

    private bool CheckIfFiltersShouldBeReset()
    {
      // While groups are missing, the reset is skipped and retried on each later tick.
      return lastResetDate != dateTimeHelper.Today && CheckIfAllGroupDatesArePresent();
    }

    private bool CheckIfAllGroupDatesArePresent()
    {
      return Count == allDateGroupsCount;
    }

    private void ResetFilters()
    {
      lastResetDate = dateTimeHelper.Today;

      // Indexes 2 to 6 are the weekday groups because Today and Yesterday were added first. This
      // relies on the insertion order in the constructor.
      for (var i = 2; i < 7; i++)
      {
        this[i].Header = GetDayOfWeek(i);
      }

      // Resets the source list so that listeners read the items again against the new date.
      source.Reset();
    }
  }
}
