// Stand-in for Katana's Microsoft.Owin: the OWIN context of a request and app.Use with an async (context, next) handler.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IDictionary<string, object> Environment { get; }
    }

    public class OwinContext : IOwinContext
    {
        public OwinContext(IDictionary<string, object> environment) => Environment = environment;

        public IDictionary<string, object> Environment { get; }
    }
}

namespace Owin
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class AppBuilderUseExtensions
    {
        public static IAppBuilder Use(this IAppBuilder app, Func<IOwinContext, Func<Task>, Task> handler) =>
            app.Use(new Func<AppFunc, AppFunc>(next => environment => handler(new OwinContext(environment), () => next(environment))));
    }
}
