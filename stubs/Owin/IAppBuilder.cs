// Stand-in for the Owin package: IAppBuilder, through which a startup class adds middleware to an OWIN pipeline.
using System.Collections.Generic;

namespace Owin
{
    public interface IAppBuilder
    {
        /// <summary>The server's properties, e.g. "System.Net.HttpListener" for the HttpListener host.</summary>
        IDictionary<string, object> Properties { get; }

        /// <summary>Adds a middleware: a Func&lt;AppFunc, AppFunc&gt; given the next step of the pipeline.</summary>
        IAppBuilder Use(object middleware, params object[] args);
    }
}
