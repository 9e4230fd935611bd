/*
 * Sends a POST request for a preview of one document version and retries it under a shared
 * operation-retry decorator. Each attempt gets a new request builder, resolves a host prefix from
 * the client's host name and executes against that host's default client. After a success or a
 * failure, the decorator decides from the call information and retry context whether to loop
 * again. Failures it does not retry are rethrown.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Controllers.NdThread;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Infrastructure.Helpers.Interfaces;
using ZentaNor.Rest.Infrastructure.Interfaces;
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading;

namespace ZentaNor.Rest.NdThread.Controllers
{
    public class Document : IDocument, IControllerMetadata
    {
        private const string DOCUMENTS_PART = "documents";
        private const string VERSIONS_PART = "versions";
        private const string PREVIEW_PART = "preview";

        /// <summary>
        /// Created lazily on first use and shared by every Document instance; it is cast to
        /// IRetryDecorator for each retry decision.
        /// </summary>
        private static readonly Lazy<IOperationRetryDecorator> operationRetryDecorator =
            new Lazy<IOperationRetryDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<IOperationRetryDecorator>);

        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;
        private readonly IClientData clientData;
        private readonly INdThreadUrlFormatHelper ndThreadUrlFormatter;

        public Document(IRequestBuilderFactory requestBuilderFactory, IClientProvider clientProvider, IClientData clientData, INdThreadUrlFormatHelper ndThreadUrlFormatter)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.clientData = clientData;
            this.ndThreadUrlFormatter = ndThreadUrlFormatter;
        }

        public OperationResult<DocumentPreviewResponse> Preview(DocumentPreviewRequest request, CancellationToken token = default)
        {
            // Describes this call (instance, method and arguments) so the retry decorator can
            // judge it.
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { request, token }
            };
            // One context is reused across attempts and is overwritten with the latest exception
            // and result before each decision.
            var retryContext = new RetryContext();
            OperationResult<DocumentPreviewResponse> result = default;
            bool shouldRetry;

            do
            {
                Exception exception = null;
                try
                {
                    // A fresh builder is taken on every attempt rather than reusing the previous
                    // attempt's builder.
                    var builder = requestBuilderFactory.Get();
                    ndThreadUrlFormatter.DetermineCurrentHostPrefix(clientData.HostName, out string hostPrefix);
                    // The path after the initial data reads
                    // {DocumentId}/versions/{DocumentVersion}/preview.
                    builder.SetInitialData(this)
                        .SetMethod(HttpMethod.Post)
                        .AddUriPart(request.DocumentId)
                        .AddUriPart(VERSIONS_PART)
                        .AddUriPart(request.DocumentVersion)
                        .AddUriPart(PREVIEW_PART);
                    result = builder.Build<DocumentPreviewResponse>()
                        .Execute(clientProvider.GetDefaultClient(hostPrefix), token);
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    // On a failure, result still holds the previous attempt's value, or default on
                    // the first attempt.
                    retryContext.ExecutionResult = result;
                    shouldRetry = ((IRetryDecorator)operationRetryDecorator.Value).ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        // In a do-while, continue jumps to the loop condition, which is true here,
                        // so another attempt starts.
                        continue;
                    }
                    // Rethrows with the original stack trace when the decorator declines a retry.
                    throw;
                }

                // Here exception is always null, so the decorator judges a completed result.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                shouldRetry = ((IRetryDecorator)operationRetryDecorator.Value).ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);

            return result;
        }

        public ApiVersion ApiVersion => ApiVersion.Version2_0;
        /// <summary>
        /// Supplies the "documents" segment through IControllerMetadata.
        /// </summary>
        public string BaseUrlPart => DOCUMENTS_PART;
    }
}
