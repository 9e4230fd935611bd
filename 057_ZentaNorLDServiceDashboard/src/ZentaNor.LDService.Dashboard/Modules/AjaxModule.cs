/*
 * Serves the dashboard's AJAX endpoints: POST routes that resume, force or pause synchronization,
 * either without a cabinet id or for one named cabinet, each passing the current user's name to
 * the service, and GET routes that feed paged tables of logs, a cabinet's sync runs and failed
 * jobs. The GET routes read DataTables-style query parameters (draw, start, length and search
 * values), ask the injected services for one page plus a total count, and flatten each record into
 * a list of strings in column order. The result set is then returned as JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Security;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Dashboard.DataTables;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Dashboard.Services.Adapters;

namespace ZentaNor.LDService.Dashboard.Modules
{
    public class AjaxModule : NancyModule
    {
        /// <summary>
        /// Shown in a table cell when a value is null, and by FormatDuration when no duration text
        /// comes back.
        /// </summary>
        private const string NoDataString = "-";

        public AjaxModule(
            IServiceMonitorAdapter serviceMonitor,
            ILogService logService,
            IFailedJobsService failedJobsService)
        {
            // These checks run in the constructor before any route is added, so every route below
            // requires an authenticated user holding ViewClaim.
            this.RequiresAuthentication();
            this.RequiresClaims("ViewClaim");

            Post["/syncresume/{cabinetId?}"] = parameters =>
            {
                //No matter if the user has ViewClaim or EditClaim we need the user information for the audit log.

                var cabinetId = (string)parameters.cabinetId;
                // The cabinetId segment is optional. When it is absent or blank, the overload
                // taking only the user name is called; otherwise the call is limited to the named
                // cabinet.
                if (string.IsNullOrWhiteSpace(cabinetId))
                {
                    serviceMonitor.ResumeSynchronizationWithAudit(Context.CurrentUser.UserName);
                }
                else
                {
                    serviceMonitor.ResumeSynchronizationWithAudit(cabinetId, Context.CurrentUser.UserName);
                }
                
                // An empty body is returned, so the caller learns the outcome only from the status
                // code.
                return string.Empty;
            };

            Post["/syncnow/{cabinetId?}"] = parameters =>
            {
                var cabinetId = (string)parameters.cabinetId;
                if (string.IsNullOrWhiteSpace(cabinetId))
                {
                    serviceMonitor.ForceSynchronizationWithAudit(Context.CurrentUser.UserName);
                }
                else
                {
                    serviceMonitor.ForceSynchronizationWithAudit(cabinetId, Context.CurrentUser.UserName);
                }

                return string.Empty;
            };

            Post["/syncpause/{cabinetId?}"] = parameters =>
            {
                var cabinetId = (string)parameters.cabinetId;
                if (string.IsNullOrWhiteSpace(cabinetId))
                {
                    serviceMonitor.PauseSynchronizeChangesWithAudit(Context.CurrentUser.UserName);
                }
                else
                {
                    serviceMonitor.PauseSynchronizeChangesWithAudit(cabinetId, Context.CurrentUser.UserName);
                }

                return string.Empty;
            };
          
            Get["/logs/{cabinetId?}"] = parameters =>
            {
                var cabinetId = (string)parameters.cabinetId;
                // The draw value is echoed back unchanged in the result set so the client can
                // match each response to its request.
                var draw = (int) Request.Query["draw"];
                var start = (int) Request.Query["start"];
                var length = (int) Request.Query["length"];
                var search = (string) Request.Query["search[value]"];
                // Column 4 carries the level filter as a comma-separated list, so "Error,Warn"
                // becomes two entries. An empty or missing value gives null.
                var levelSearches = !string.IsNullOrEmpty((string) Request.Query["columns[4][search][value]"])
                    ? ((string)Request.Query["columns[4][search][value]"]).Split(',').ToList()
                    : null;
                //Get the data
                var results = new DataTableResultSet { Draw = draw };
                IList<Models.LogModel> logs;
                if (string.IsNullOrWhiteSpace(cabinetId))
                {
                    logs = logService.GetLogs(start, length, search, levelSearches);
                    results.RecordsTotal = logService.Count(search, levelSearches);
                    // Filtered and total counts are the same number, because the count call
                    // already applies the search text and levels.
                    results.RecordsFiltered = results.RecordsTotal;
                }
                else
                {
                    logs = logService.GetCabinetLogs(cabinetId, start, length, search, levelSearches);
                    results.RecordsTotal = logService.CabinetCount(cabinetId, search, levelSearches);
                    results.RecordsFiltered = results.RecordsTotal;
                }

                foreach (var logModel in logs)
                {
                    // The order of entries must match the client table's columns. Index 4 is
                    // Level, which is the column whose search value is read above.
                    var row = new List<string>
                    {
                        logModel.Id.ToString(),
                        logModel.CabinetId ?? NoDataString,
                        logModel.DocumentId ?? NoDataString,
                        logModel.Message,
                        logModel.Level,
                        logModel.Logged.ToIsoString()
                    };

                    results.Data.Add(row);
                }

                return Response.AsJson(results);
            };

            Get["/syncs/{cabinetId}"] = parameters =>
            {
                var cabinetId = (string)parameters.cabinetId;
                var draw = (int)Request.Query["draw"];
                var start = (int)Request.Query["start"];
                var length = (int) Request.Query["length"];

                var results = new DataTableResultSet { Draw = draw };

                // The page of sync runs and the total count come from two separate calls with the
                // same cabinet id.
                var syncs = serviceMonitor.GetCabinetSyncStatuses(cabinetId, start, length);
                results.RecordsTotal = serviceMonitor.CabinetSyncStatusesCount(cabinetId);
                results.RecordsFiltered = results.RecordsTotal;

                foreach (var sync in syncs)
                {
                    // The duration column is derived from the two timestamps. The last column adds
                    // delete and purged counts, so 3 deleted plus 2 purged shows 5.
                    var row = new List<string>
                    {
                        sync.Id.ToString(),
                        sync.SyncJobStartedUtc.ToIsoString(),
                        sync.SyncJobFinishedUtc.ToIsoString(),
                        FormatDuration(sync.SyncJobStartedUtc, sync.SyncJobFinishedUtc),
                        sync.SynchronizeDocumentJobsCount.ToString(),
                        (sync.DeleteDocumentJobsCount + sync.PurgedDocumentJobsCount).ToString(),
                    };

                    results.Data.Add(row);
                }

                return Response.AsJson(results);
            };

            Get["/failedJobs"] = _ =>
            {
                var draw = (int)Request.Query["draw"];
                var start = (int)Request.Query["start"];
                var length = (int) Request.Query["length"];
                // Column 2 is the cabinet id column of the row built below, and its search value
                // acts as a cabinet filter.
                var cabinetSearch = (string)Request.Query["columns[2][search][value]"];

                //Get data
                var failedJobs = new DataTableResultSet { Draw = draw };
                IList<Models.FailedJobsModel> jobs;

                if (string.IsNullOrWhiteSpace(cabinetSearch))
                {
                    jobs = failedJobsService.GetFailedJobs(start, length);
                    failedJobs.RecordsTotal = failedJobsService.GetFailedJobsCount();
                }
                else
                {
                    jobs = failedJobsService.GetFailedJobs(start, length, cabinetSearch);
                    failedJobs.RecordsTotal = failedJobsService.GetFailedJobsCount(cabinetSearch);
                }
                // This is set after both branches, so the filtered count always equals whichever
                // total was fetched.
                failedJobs.RecordsFiltered = failedJobs.RecordsTotal;

                foreach (var failedJob in jobs)
                {
                    // Id fills the first two columns.
                    var row = new List<string>
                    {
                        failedJob.Id,
                        failedJob.Id,
                        failedJob.CabinetId ?? NoDataString,
                        failedJob.DocumentId ?? NoDataString,
                        failedJob.Failed.ToIsoString(),
                        failedJob.JobName,
                        failedJob.ExceptionMessage,
                        failedJob.ExceptionDetails
                    };

                    failedJobs.Data.Add(row);
                }

                return Response.AsJson(failedJobs);
            };
        }

        /// <summary>
        /// Subtracting nullable DateTimes gives null when either side is null, for example a run
        /// with no finish time. A start of 10:00 and a finish of 10:05 gives a five-minute
        /// TimeSpan. The dash is used whenever ToHumanDuration returns null.
        /// </summary>
        private static string FormatDuration(System.DateTime? start, System.DateTime? finish)
        {
            var duration = finish - start;
            return duration.ToHumanDuration() ?? NoDataString;
        }
    }
}
