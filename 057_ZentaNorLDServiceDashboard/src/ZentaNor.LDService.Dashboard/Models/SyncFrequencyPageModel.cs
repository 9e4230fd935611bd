/*
 * Carries the sync schedule settings for documents, users and groups, and lookup tables, plus the
 * worker count, for the sync frequency page. The constructor only passes the cabinets to the base,
 * so the caller fills in the settings.
 */
using System;
using System.Collections.Generic;
using ZentaNor.LDService.Common.Enums;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class SyncFrequencyPageModel : BasePageModel
    {
        public const int MinWorkersCount = 1;

        public SyncFrequencyPageModel(IList<CabinetModel> cabinets) : base(cabinets)
        {
        }

        public SyncFrequency SyncFrequency { get; set; }
        public TimeSpan SyncStartTime { get; set; }
        public int WorkersCount { get; set; }

        public SyncUsersAndGroupsFrequency SyncUsersAndGroupsFrequency { get; set; }
        public TimeSpan SyncUsersAndGroupsStartTime { get; set; }

        public SyncLookupFrequency SyncLookupFrequency { get; set; }
        public TimeSpan SyncLookupFrequencyStartTime { get; set; }
    }
}
