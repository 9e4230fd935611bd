/*
 * Renders a Razor error page for each HTTP status code registered through AddCodes. Nancy calls
 * HandlesStatusCode first, and Handle only for codes it accepts. Handle renders
 * Errors/<code>.cshtml, for example Errors/404.cshtml for 404, and keeps the original status on
 * the new response.
 */
using System;
using System.Collections.Generic;
using Nancy;
using Nancy.ErrorHandling;
using Nancy.ViewEngines;
using ZentaNor.LDService.Common.Logger;
using NLog;
using Res = ZentaNor.LDService.Dashboard.Properties.Resources;

namespace ZentaNor.LDService.Dashboard.Modules
{
  public class ErrorsStatusCodeHandler : IStatusCodeHandler
  {
    private const string ErrorPagesPathTemplate = "Errors/{0}.cshtml";

    private static readonly ILogger logger = LoggerProvider.Default.Dashboard;
    /// <summary>
    /// Static, so every handler instance sees the same codes; until AddCodes runs, no status code
    /// is handled.
    /// </summary>
    private static readonly SortedSet<int> checks = new SortedSet<int>();

    private readonly IViewRenderer viewRenderer;

    public ErrorsStatusCodeHandler(IViewRenderer viewRenderer)
    {
      this.viewRenderer = viewRenderer;
    }

    public void Handle(HttpStatusCode statusCode, NancyContext context)
    {
      var templatePath = string.Format(ErrorPagesPathTemplate, (int)statusCode);
      try
      {
        var response = viewRenderer.RenderView(context, templatePath, null);
        response.StatusCode = statusCode;

        context.Response = response;
      }
      catch (Exception error)
      {
        // When rendering fails, the existing response is kept and only its status is set.
        logger.Error(error, string.Format(Res.FailedToRenderErrorStatusCode, templatePath));
        context.Response.StatusCode = statusCode;
      }
    }

    public bool HandlesStatusCode(HttpStatusCode statusCode, NancyContext context)
    {
      return checks.Contains((int)statusCode);
    }

    public static void AddCodes(IEnumerable<int> codes) { checks.UnionWith(codes); }
  }
}
