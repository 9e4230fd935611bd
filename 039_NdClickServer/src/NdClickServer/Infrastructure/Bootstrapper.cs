extern alias Nancy2;
using System;
using Nancy2::Nancy;
using Nancy2::Nancy.Bootstrapper;
using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
using ZentaNor.NdClick.Contracts.Interfaces;

namespace ZentaNor.NdClickServer.Infrastructure
{
    /// <summary>
    /// The ndClick server's Nancy bootstrapper: the modules come from the client's container, every request passes the
    /// header, user and session checks of <see cref="ServerExtensions"/>, and a failed request answers with the status code
    /// of its error and the error's name as the reason.
    /// </summary>
    public class Bootstrapper : DefaultNancyBootstrapper
    {
        protected override NancyModule GetModule(Type moduleType, NancyContext context)
        {
            return (NancyModule)Server.ContainerWrapper.Resolve(moduleType);
        }

        protected override void ApplicationStartup(IPipelines pipelines)
        {
            var container = Server.ContainerWrapper;
            var logger = container.Resolve<INdClickLogger>();

            pipelines.EnableCORS(container.Resolve<INdClickFunctionality>(), container.Resolve<IHelperFunctions>(), container.Resolve<IEnhancedSecurity>(), logger);
            pipelines.AddStrictTransportSecurity();
            pipelines.OnError.AddItemToEndOfPipeline((context, exception) =>
            {
                logger.Error(exception, $"ndClick request {context.Request.Method} {context.Request.Path} failed.");
                return new Response { StatusCode = GetStatusCode(exception), ReasonPhrase = exception.GetType().Name };
            });
        }

        private static HttpStatusCode GetStatusCode(Exception exception)
        {
            switch (exception)
            {
                case UnauthorizedAccessException _:
                    return HttpStatusCode.Unauthorized;
                case AccessViolationException _:
                case SessionLockedByLocalUser _:
                case InvalidRenviDexUser _:
                    return HttpStatusCode.Forbidden;
                case OfflineModeException _:
                case RenviDexNotinstalledException _:
                    return HttpStatusCode.ServiceUnavailable;
                case ArgumentException _:
                case FileException _:
                    return HttpStatusCode.BadRequest;
                default:
                    return HttpStatusCode.InternalServerError;
            }
        }
    }
}
