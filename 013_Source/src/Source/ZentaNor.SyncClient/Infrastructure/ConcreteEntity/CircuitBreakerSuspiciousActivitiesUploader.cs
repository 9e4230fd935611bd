/*
 * Turns a list of suspicious activities into a CSV document on the server. It gets the current
 * user id, reads that user's server record to find the primary cabinet, renders the list with
 * CSVWritingVisitor and creates the document there. A failed lookup ends the call early and is
 * returned as the result without a document. The only exception thrown here is for a null list.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.Models;
using ZentaNor.Rest.Contracts.Enums;

namespace ZentaNor.SyncClient.Infrastructure.ConcreteEntity
{
    /// <summary>
    /// Writes the activities that tripped the circuit breaker to a CSV document and uploads it to the user's
    /// primary cabinet, so the ransomware dialog can link to it.
    /// </summary>
    public class CircuitBreakerSuspiciousActivitiesUploader : ICircuitBreakerSuspiciousActivitiesUploader
    {
        /// <summary>
        /// Local time to the second, with hyphens between its parts, so two uploads in the same
        /// second get the same name.
        /// </summary>
        private const string FileNameFormat = "ndSync suspicious activities {0:yyyy-MM-dd HH-mm-ss}.csv";

        private readonly INdSyncClient ndSyncClient;
        private readonly IUserAdapter userAdapter;

        public CircuitBreakerSuspiciousActivitiesUploader(INdSyncClient ndSyncClient, IUserAdapter userAdapter)
        {
            this.ndSyncClient = ndSyncClient;
            this.userAdapter = userAdapter;
        }

        public OperationResult<NdDocumentInformation> UploadSuspiciousActivitiesDocument(SuspiciousActivityReactiveList suspiciousActivities)
        {
            if (suspiciousActivities == null)
            {
                throw new ArgumentNullException(nameof(suspiciousActivities));
            }

            var userIdResult = userAdapter.GetCurrentUserId();
            if (!userIdResult.HasResult)
            {
                // Builds the returned result from the failed lookup, with a null document.
                return new OperationResult<NdDocumentInformation>(userIdResult, null);
            }

            // The cached UserInfo does not keep the primary cabinet; the server's user record does.
            var userInfoResult = ndSyncClient.GetUserInfo(userIdResult.Result);
            if (!userInfoResult.HasResult)
            {
                return new OperationResult<NdDocumentInformation>(userInfoResult, null);
            }

            var primaryCabinet = userInfoResult.Result.PrimaryCabinet;
            // An empty or whitespace-only cabinet counts as missing; nothing is written or
            // uploaded.
            if (string.IsNullOrWhiteSpace(primaryCabinet))
            {
                return new OperationResult<NdDocumentInformation>
                {
                    Status = OperationStatus.ErrorArgumentInvalid,
                    StatusMessage = "The user has no primary cabinet to put the suspicious activities document in."
                };
            }

            // The whole CSV is built in memory before the upload starts.
            var csv = suspiciousActivities.Accept(new CSVWritingVisitor());
            var fileName = string.Format(FileNameFormat, DateTime.Now);

            // Whatever CreateDocument returns, success or failure, goes back to the caller
            // unchanged.
            return ndSyncClient.CreateDocument(primaryCabinet, true, fileName, csv, addToRecent: false);
        }
    }
}
