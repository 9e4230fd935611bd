/*
 * Decides whether a set of recorded suspicious activities should trip the circuit breaker.
 * Activities are split into updates and substitutions, which are creations or deletions, and the
 * breaker trips if either group meets its threshold. Updates trip on a plain count. Substitutions
 * are grouped per parent container and trip only when a single container holds at least the
 * threshold of both creations and deletions. The overload that takes a rolling time frame also
 * requires the threshold number of timestamps to fall inside one window, found by a sliding scan
 * over sorted times. The class has no fields, so no state is kept between calls.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Helpers; 
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class CircuitBreakerAnalyzer : ICircuitBreakerAnalyzer
    { 
        /// <summary>
        /// Applies the thresholds without looking at timestamps, so the input is expected to hold
        /// only activities from the relevant time frame. The collection is copied once with ToList,
        /// and the lazy filters below read that copy.
        /// </summary>
        public Boolean CheckIfCircuitBreakerCriteriaMet(ICollection<CircuitBreakerSuspiciousActivity> suspiciousActivitiesWithinTimeFrame,
            Int32 circuitBreakerNumberOfActivities)
        {
            FilterSuspiciousActivities(suspiciousActivitiesWithinTimeFrame.ToList(), 
                out var updateSuspiciousActivities, out var substitutionSuspiciousActivities);

            // The update check runs first and short-circuits, so the container grouping is skipped
            // whenever updates alone reach the threshold.
            return (CheckIfUpdateCircuitBreakerCriteriaAreMet(updateSuspiciousActivities, 
                        circuitBreakerNumberOfActivities))
                   || (CheckIfSubstitutionCircuitBreakerCriteriaAreMet(substitutionSuspiciousActivities, 
                        circuitBreakerNumberOfActivities));
        }

        /// <summary>
        /// Unlike the overload above, the collection is passed on without a copy, so the lazy
        /// filters read it directly each time they are enumerated.
        /// </summary>
        public Boolean CheckIfCircuitBreakerCriteriaMet(ICollection<CircuitBreakerSuspiciousActivity> suspiciousActivities,
           Int32 circuitBreakerNumberOfActivities, TimeSpan circuitBreakerRollingTimeFrame)
        {
            FilterSuspiciousActivities(suspiciousActivities,
                out var updateSuspiciousActivities, out var substitutionSuspiciousActivities);

            return (CheckIfUpdateCircuitBreakerCriteriaAreMet(updateSuspiciousActivities,
                        circuitBreakerNumberOfActivities, circuitBreakerRollingTimeFrame))
                   || (CheckIfSubstitutionCircuitBreakerCriteriaAreMet(substitutionSuspiciousActivities,
                        circuitBreakerNumberOfActivities, circuitBreakerRollingTimeFrame));
        }

        /// <summary>
        /// Both outputs are deferred Where queries, so each later Count or grouping enumerates the
        /// source again. Because of the OR, an activity that is both created and deleted appears
        /// only once in the substitution set.
        /// </summary>
        private static void FilterSuspiciousActivities(ICollection<CircuitBreakerSuspiciousActivity> suspiciousActivities,
            out IEnumerable<CircuitBreakerSuspiciousActivity> updateSuspiciousActivities,
            out IEnumerable<CircuitBreakerSuspiciousActivity> substitutionSuspiciousActivities)
        {
            updateSuspiciousActivities = suspiciousActivities.Where(activity => activity.IsUpdated());
            substitutionSuspiciousActivities = suspiciousActivities.Where(activity => activity.IsCreated() || activity.IsDeleted());
        }

        private static Boolean CheckIfUpdateCircuitBreakerCriteriaAreMet(IEnumerable<CircuitBreakerSuspiciousActivity> updateSuspiciousActivities,
            Int32 circuitBreakerNumberOfActivities, TimeSpan circuitBreakerRollingTimeFrame)
        {
            var updateSuspiciousActivitiesDatesTimesUtc = updateSuspiciousActivities.Select(activity => activity.OccurrenceDateTimeUtc);
            return CheckIfActivitiesMadeWithinRollingTimeFrame(updateSuspiciousActivitiesDatesTimesUtc,
                circuitBreakerNumberOfActivities, circuitBreakerRollingTimeFrame);
        }

        /// <summary>
        /// Counts updates across all containers together: with a threshold of 3, three updates in
        /// three different containers return true.
        /// </summary>
        private static Boolean CheckIfUpdateCircuitBreakerCriteriaAreMet(IEnumerable<CircuitBreakerSuspiciousActivity> updateSuspiciousActivities,
            Int32 circuitBreakerNumberOfActivities)
        {
            return updateSuspiciousActivities.Count() >= circuitBreakerNumberOfActivities;
        }

        /// <summary>
        /// Creations and deletions must both reach the threshold inside the same container. With a
        /// threshold of 2, two creations in container A and two deletions in container B do not
        /// trip.
        /// </summary>
        private static Boolean CheckIfSubstitutionCircuitBreakerCriteriaAreMet(IEnumerable<CircuitBreakerSuspiciousActivity> substitutionSuspiciousActivities,
            Int32 circuitBreakerNumberOfActivities)
        {
            var activitiesGroupedByContainer = GetGroupedByContainerActivities(substitutionSuspiciousActivities);

            return activitiesGroupedByContainer
                .Select(containerActivitiesGroup => containerActivitiesGroup.Value)
                .Any(containerActivities => CheckIfSubstitutionActivitiesCountExceedsThreshold(containerActivities, circuitBreakerNumberOfActivities));
        }

        private static IEnumerable<KeyValuePair<String, ICollection<CircuitBreakerSuspiciousActivity>>> GetGroupedByContainerActivities(IEnumerable<CircuitBreakerSuspiciousActivity> substitutionSuspiciousActivities)
        {
            return substitutionSuspiciousActivities
                .GroupBy(GetContainerGroupKey, CreateContainerActivitiesGroup);
        }

        private static String GetContainerGroupKey(CircuitBreakerSuspiciousActivity suspiciousActivity)
        {
            return GetContainerGroupKey(suspiciousActivity.ParentContainerId, suspiciousActivity.Path);
        }

        /// <summary>
        /// GroupBy compares keys with default ordinal string equality, so upper-casing the path
        /// puts paths that differ only in case into one group, while ids are used as they are. An
        /// activity keyed by id and one keyed only by path form separate groups, even for the same
        /// container.
        /// </summary>
        private static String GetContainerGroupKey(String parentContainerId, String parentContainerPath)
        {
            if (!String.IsNullOrWhiteSpace(parentContainerId))
            {
                // This suspicious activity was created with parent container Id info,
                // no need to rely on container path as a grouping criterion
                return parentContainerId;
            }

            // In case of older suspicious activities with no parent container Id info,
            // resort to using path instead
            return parentContainerPath.ToUpperInvariant();
        }

        /// <summary>
        /// Serves as the GroupBy result selector. ToList materializes each group, so its members
        /// can be counted twice without running the grouping again.
        /// </summary>
        private static KeyValuePair<String, ICollection<T>> CreateContainerActivitiesGroup<T>(String containerKey, 
            IEnumerable<T> activities)
        {
            return new KeyValuePair<String, ICollection<T>>(containerKey, activities.ToList());
        }

        private static Boolean CheckIfSubstitutionActivitiesCountExceedsThreshold(ICollection<CircuitBreakerSuspiciousActivity> containerSubstitutionSuspiciousActivities,
                Int32 circuitBreakerNumberOfActivities)
        {
            var containerActivitiesCreationsCount = containerSubstitutionSuspiciousActivities.Count(activity => activity.IsCreated());
            var containerActivitiesDeletionsCount = containerSubstitutionSuspiciousActivities.Count(activity => activity.IsDeleted());

            return CheckIfSubstitutionActivitiesCountExceedsThreshold(containerActivitiesCreationsCount, containerActivitiesDeletionsCount,
                circuitBreakerNumberOfActivities);
        }

        private static Boolean CheckIfSubstitutionActivitiesCountExceedsThreshold(Int32 creationsCount,
                Int32 deletionsCount, Int32 circuitBreakerNumberOfActivities)
        {
            // Both comparisons are inclusive: a container with exactly the threshold of creations
            // and of deletions trips.
            return (creationsCount >= circuitBreakerNumberOfActivities)
                   && (deletionsCount >= circuitBreakerNumberOfActivities);
        }

        /// <summary>
        /// With times sorted, N activities fit the window when each of the N-1 entries after a
        /// starting entry lies within the frame of it. For N=3, a frame of 10 minutes and times 0,
        /// 4, 9, 20: the bound is 4-2=2, and index 0 checks 4 and 9, both within 10, so the result
        /// is true. For times 0, 12, 15, 30: index 0 fails on 12, index 1 fails on 30-12=18, and
        /// the result is false. With fewer than N entries, the bound is zero or less and the result
        /// is false.
        /// </summary>
        private static Boolean CheckIfActivitiesMadeWithinRollingTimeFrame(IEnumerable<DateTime> suspiciousActivitiesDateTimesUtc,
            Int32 circuitBreakerNumberOfActivities, TimeSpan circuitBreakerRollingTimeFrame)
        {
            var orderedActivitiesDates = suspiciousActivitiesDateTimesUtc.OrderBy(dateTime => dateTime).ToList();
            var furtherActivitiesDatesToConsiderCount = circuitBreakerNumberOfActivities - 1;

            // Stops the scan at the last index that still has N-1 later entries after it.
            var loopTerminationCondition = orderedActivitiesDates.Count - furtherActivitiesDatesToConsiderCount; 
            
            for (var currentActivityDateIndex = 0; currentActivityDateIndex < loopTerminationCondition; currentActivityDateIndex++)
            {
                var currentActivityDateTimeUtc = orderedActivitiesDates[currentActivityDateIndex];
                var currentActivityNextDatesStartIndex = currentActivityDateIndex + 1;

                var currentActivityNextDatesToConsider = orderedActivitiesDates
                    .Skip(currentActivityNextDatesStartIndex)
                    .Take(furtherActivitiesDatesToConsiderCount);

                // All returns true on an empty sequence, so a threshold of 1 trips on any single
                // activity.
                if (currentActivityNextDatesToConsider.All(furtherActivityDateUtc => CheckIfActivityDatesAreWithinRollingTimeFrame(currentActivityDateTimeUtc, furtherActivityDateUtc, 
                    circuitBreakerRollingTimeFrame)))
                {
                    return true;
                }
            }

            return false;
        }

        private static Boolean CheckIfActivityDatesAreWithinRollingTimeFrame(DateTime formerActivityDateTimeUtc, DateTime latterActivityDateTimeUtc, TimeSpan suspiciousActivitiesRollingTimeFrame)
        {
            // Inclusive: two activities exactly one frame apart count as within it.
            return latterActivityDateTimeUtc - formerActivityDateTimeUtc <= suspiciousActivitiesRollingTimeFrame;
        }

        /// <summary>
        /// Only creations not also flagged as deleted are counted and timed. Deletions count toward
        /// the threshold, but their times are never checked against the window.
        /// </summary>
        private static Boolean CheckIfSubstitutionCircuitBreakerCriteriaAreMet(IEnumerable<CircuitBreakerSuspiciousActivity> substitutionSuspiciousActivities,
            Int32 circuitBreakerNumberOfActivities, TimeSpan circuitBreakerRollingTimeFrame)
        {
            var activitiesGroupedByContainer = GetGroupedByContainerActivities(substitutionSuspiciousActivities);

            var activitiesMadeByNonDeletedContainersGroupedByContainer = activitiesGroupedByContainer
                .Select(containerActivitiesGroup => containerActivitiesGroup.Value)
                .Select(containerActivities => new
                {
                    CreationTimes = containerActivities
                        .Where(activity => activity.IsCreated() && !activity.IsDeleted())
                        .Select(activity => activity.OccurrenceDateTimeUtc)
                        .ToList(),
                    DeletionsCount = containerActivities.Count(activity => activity.IsDeleted())
                });

            // Containers below the count threshold are dropped before the window scan. The chain
            // is lazy, so Any stops at the first container that matches.
            var activityMakersWithSubstitutionCount = activitiesMadeByNonDeletedContainersGroupedByContainer
                .Where(containerActivities => CheckIfSubstitutionActivitiesCountExceedsThreshold(containerActivities.CreationTimes.Count,
                    containerActivities.DeletionsCount, circuitBreakerNumberOfActivities));

            return activityMakersWithSubstitutionCount
                .Any(containerActivities => CheckIfActivitiesMadeWithinRollingTimeFrame(containerActivities.CreationTimes,
                    circuitBreakerNumberOfActivities, circuitBreakerRollingTimeFrame));
        }
    }
}
