/*
 * Serves the failed-jobs maintenance page under /maintenance and handles form posts that delete or
 * requeue selected jobs. The page visit is audited with the current user name. Both post handlers
 * split the posted Id field into job ids and pass them, with the user name, to the failed-jobs
 * adapter. Each then redirects back to the page.
 */
using Nancy;
using Nancy.Security;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using Properties = ZentaNor.LDService.Dashboard.Properties.Resources;

namespace ZentaNor.LDService.Dashboard.Modules {
    public class MaintenanceModule : NancyModule {
        private readonly IFailedJobsServiceAdapter failedJobsService;

        public MaintenanceModule(IStorageService storageService, IFailedJobsServiceAdapter failedJobsService,
            ILoggerProvider loggerProvider) : base("/maintenance") {
            // These checks are made in the constructor, so they cover every route here, including
            // both posts.
            this.RequiresAuthentication();
            this.RequiresClaims(new[] {"ViewClaim"});
            this.failedJobsService = failedJobsService;

            var auditLogger = loggerProvider.Audit;


            this.Get["/"] = x => {
                var viewModel = new FailedJobsPageModel(storageService);
                // An audit entry is written on each page visit, before the view renders.
                auditLogger.LogAuditAction(Context.CurrentUser.UserName,
                    Properties.Resources.Audit_AccessMaintenancePageKey,
                    Properties.Resources.Audit_AccessMaintenancePage);
                return View[@"FailedJobsPage.cshtml", viewModel];
            };

            this.Post["/deleteFailedJobs"] = _ => this.DeleteFailedJobs();
            this.Post["/requeueFailedJobs"] = _ => this.RequeueFailedJobs();

        }

        private dynamic DeleteFailedJobs() {
            if (ModelValidationResult.IsValid && ((dynamic)Request.Form).Id.HasValue) {
                // An Id such as "7,12" yields the strings "7" and "12", which are passed on
                // without parsing.
                var selectedJobIds = ((dynamic)Request.Form).Id.Value.Split(',');
                failedJobsService.DeleteFailedJobs(selectedJobIds, Context.CurrentUser.UserName);
            }

            // The redirect happens even when no ids were posted, and the posted Search value is
            // appended directly to the path.
            return Response.AsRedirect("/maintenance" + (string)((dynamic)Request.Form).Search?.Value);
        }

        private dynamic RequeueFailedJobs() {
            if (ModelValidationResult.IsValid && ((dynamic)Request.Form).Id.HasValue) {
                var selectedJobIds = ((dynamic)Request.Form).Id.Value.Split(',');
                failedJobsService.RequeueFailedJobs(selectedJobIds, Context.CurrentUser.UserName);
            }

            return Response.AsRedirect("/maintenance" + (string)((dynamic)Request.Form).Search?.Value);
        }
    }
}
