/*
 * Builds the conversion chain simple, collection, database entity, complex, and converts single
 * values by entering it at the simple handler. Each handler gets the simple handler as the restart
 * point for nested values, the same ignore list and a depth limit of 2. A failure anywhere in a
 * conversion is logged and turns into an empty string.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Decorators.MethodArgumentTransformation
{
    public class TraceMethodArgumentConverter : ITraceMethodArgumentConverter
    {
        private IMethodArgumentConversionChainHandler argumentConversionHandler;
        
        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// Tree depth passed to every handler: with 2, an argument and one level of its properties
        /// are expanded.
        /// </summary>
        private const int MaxObjectTreeLevel = 2;
        /// <summary>
        /// Types under this prefix print with ToString unless they are COM objects.
        /// </summary>
        private const string OfficeToolsNamespace = "Microsoft.Office.Tools";

        public TraceMethodArgumentConverter(
            //ORDER FOR CONFIGURATING
            IMethodArgumentConversionChainHandler simpleMethodArgumentConversionChainHandler,
            IMethodArgumentConversionChainHandler collectionMethodArgumentConversionChainHandler,
            IMethodArgumentConversionChainHandler dataBaseEntityMethodArgumentConversionChainHandler,
            IMethodArgumentConversionChainHandler complexMethodArgumentConversionChainHandler,
            IExceptionLogger exceptionLogger)
        {
            this.exceptionLogger = exceptionLogger;
            argumentConversionHandler = simpleMethodArgumentConversionChainHandler;
            // One list instance is shared by all four handlers.
            var namespacesToIgnore = new List<string> { OfficeToolsNamespace };
            //every handler restarts nested conversions from simpleMethodArgumentConversionChainHandler
            simpleMethodArgumentConversionChainHandler.ConfigureChainHandler(argumentConversionHandler, collectionMethodArgumentConversionChainHandler, namespacesToIgnore, MaxObjectTreeLevel);
            collectionMethodArgumentConversionChainHandler.ConfigureChainHandler(argumentConversionHandler, dataBaseEntityMethodArgumentConversionChainHandler, namespacesToIgnore, MaxObjectTreeLevel);
            dataBaseEntityMethodArgumentConversionChainHandler.ConfigureChainHandler(argumentConversionHandler, complexMethodArgumentConversionChainHandler, namespacesToIgnore, MaxObjectTreeLevel);
            // A null next link ends the chain, so the complex handler takes everything the others
            // pass on.
            complexMethodArgumentConversionChainHandler.ConfigureChainHandler(argumentConversionHandler, null, namespacesToIgnore, MaxObjectTreeLevel);
        }

        public string ConvertToString(object value)
        {
            try
            {
                // A null value has no type; the base handler returns "Null" before the type is
                // read.
                return argumentConversionHandler.ConvertToString(value?.GetType(), value);
            }
            catch (System.Exception ex)
            {
                exceptionLogger.Log(ex, true, false);
                return string.Empty;
            }
        }
    }
}
