/*
 * Serves the dashboard home page at the site root to authenticated users who hold the ViewClaim
 * claim. It builds a page model from the storage, monitor and log services and audits each access
 * before rendering.
 */
using Nancy;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services;
using Nancy.Security;
using NLog;
using Res = ZentaNor.LDService.Dashboard.Properties.Resources;

namespace ZentaNor.LDService.Dashboard.Modules
{
  public class HomeModule : NancyModule
  {
    public HomeModule(IStorageService storageService, IServiceMonitor serviceMonitor, ILogService logService,
      ILoggerProvider loggerProvider)
    {
      this.RequiresAuthentication();

      this.RequiresClaims("ViewClaim");

      var auditLogger = loggerProvider.Audit;

      Get["/"] = parameters =>
                 {
                   var model = new HomePageModel(
                                                 storageService,
                                                 serviceMonitor,
                                                 logService,
                                                 logService.DashboardLogLevels);

                   // This runs after the model is built, so an exception from the model
                   // constructor means no audit entry is written.
                   auditLogger.LogAuditAction(Context.CurrentUser.UserName, Res.Audit_AccessDashboardPageKey, Res.Audit_AccessDashboardPage);

                   return View["HomePage.cshtml", model];
                 };
    }
  }
}
