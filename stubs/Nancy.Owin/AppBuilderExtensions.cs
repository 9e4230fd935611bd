// Stand-in for Nancy.Owin: app.UseNancy(...) ends the OWIN pipeline with Nancy.
using System;
using Nancy.Owin;

namespace Owin
{
    public static class AppBuilderExtensions
    {
        public static IAppBuilder UseNancy(this IAppBuilder app, NancyOptions options = null) => app.Use(NancyMiddleware.UseNancy(options));

        public static IAppBuilder UseNancy(this IAppBuilder app, Action<NancyOptions> configuration)
        {
            var options = new NancyOptions();
            configuration(options);
            return app.UseNancy(options);
        }
    }
}
