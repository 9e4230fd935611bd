/*
 * Fetches information for a web document identified by id and version, and wraps it in a
 * GetDocumentInfoResult2. The call is journaled first and then authenticated with autoLogin
 * allowed. Only when the adapter returns a result does the method report Success with converted
 * document info. All other outcomes, including authentication failure, an empty adapter response
 * or a logged exception, fall through to one exit that reports the last recorded status with no
 * info.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using System;
using System.Reflection;

namespace ZentaNor.Client.Extensibility
{
    public class ExtensibilityServiceProxy4 : Common.Contracts.AutorizationContextBase, IExtensibilityServiceProxy4
    {
        private static readonly Lazy<Decorators.Contract.IExtensibilityJournalDecorator> IExtensibilityJournalDecorator = new Lazy<Decorators.Contract.IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<Decorators.Contract.IExtensibilityJournalDecorator>);

        private readonly IExceptionLogger exceptionLogger;
        private readonly IZentaNorAdapter documentsAdapter;

        public ExtensibilityServiceProxy4(
           IExceptionLogger exceptionLogger,
           IZentaNorAdapter documentsAdapter,
           IOfflineModeManager offlineModeManager)
            : base(offlineModeManager)
        {
            this.exceptionLogger = exceptionLogger;
            this.documentsAdapter = documentsAdapter;
        }

        [JournalMethod]
        public IGetDocumentInfoResult2 GetWebDocumentInfo([JournalParameter(Name = "doc id")] string documentId, [JournalParameter(Name = "doc version")] int version)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { documentId, version }
            });

            // Stays UnhandledError unless the authentication callback assigns another value.
            var operationResult = ExtensibilityResult.UnhandledError;
            var result = new GetDocumentInfoResult2();

            try
            {
                if (TryAuthenticate(tokenOperationResult => operationResult = tokenOperationResult, autoLogin: true))
                {
                    // The positional flags and the optional-attributes set are passed to the
                    // adapter unchanged.
                    var documentInfoOperationResult = documentsAdapter.GetDocumentInfo(documentId, version, true, null, false, true, Common.Helpers.OptionalAttributesHolder.ExtensibilityServiceGetDocumentInfo, true, false);

                    if (documentInfoOperationResult.HasResult)
                    {
                        result.InitializeResult(
                           ExtensibilityResult.Success,
                           documentInfoOperationResult.Result.ToExtensibilityDocumentInfo3(string.Empty, documentInfoOperationResult.Result.VersionLabel));

                        // Returning early here skips the fallback initialization below.
                        return result;
                    }
                }
             }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, so the caller still receives a result
                // object.
                exceptionLogger.Log(ex);
            }
            // Reached on authentication failure, an empty adapter result or an exception.
            result.InitializeResult(operationResult, null);
            return result;
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the base class's authorization
        /// context.
        /// </summary>
        void IExtensibilityServiceProxy4.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
