/*
 * Serves the cabinet dashboard page to authenticated users who hold the ViewClaim claim. The route
 * builds a page model for the requested cabinet id from the injected services. It answers 404 when
 * the model finds no cabinet. Otherwise it writes an audit entry naming the user and the cabinet,
 * then renders the view.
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
  public class CabinetModule : NancyModule
  {
    public CabinetModule(IStorageService storageService, IServiceMonitor serviceMonitor, ISettingsService settingsService,
      ILogService logService, ILoggerProvider loggerProvider)
      : base("/cabinet")
    {
      this.RequiresAuthentication();

      this.RequiresClaims("ViewClaim");

      var auditLogger = loggerProvider.Audit;

      Get["/{id}"] = args =>
                     {
                       string cabinetId = args.id;
                       var model = new CabinetPageModel(
                                                        cabinetId,
                                                        storageService,
                                                        serviceMonitor,
                                                        settingsService,
                                                        logService,
                                                        logService.DashboardLogLevels);

                       // Returning here skips the audit call, so requests for unknown ids leave no
                       // audit entry.
                       if (model.Cabinet == null)
                         return HttpStatusCode.NotFound;

                       auditLogger.LogAuditAction(Context.CurrentUser.UserName, Res.Audit_AccessCabinetDashboardPageKey, string.Format(Res.Audit_AccessCabinetDashboardPage, model.Cabinet.Name, cabinetId));

                       return View["CabinetPage.cshtml", model];
                     };
    }
  }
}
