/*
 * Extends the ZentaNor API client with the credentials id, cabinet id and access token it is
 * signed in with, one call that sets all three together, and calls for user membership, repository
 * users and document info. The document calls take optional attributes (None by default) and an
 * optional cancellation token, and GetDocumentsInfo asks for many ids in one call.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.LDService.SyncService.Infrastructure.Rest;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    /// <summary>
    /// A ZentaNor API client signed in for the credentials (and cabinet) that a job works with.
    /// </summary>
    public interface IOperationalDradaZoAdapter : IOperationalDradaZo
    {
        /// <summary>
        /// UnauthenticatedErrorInterceptor treats 0 as no credentials and does not refresh the
        /// token for it.
        /// </summary>
        int CredentialsId { get; }

        string CabinetId { get; }

        string AccessToken { get; }

        void SetAuthorization(string accessToken, int credentialsId, string cabinetId);

        OperationResult<NdUserMembership> GetUserMembership();

        OperationResult<NdRepositoryUserInfo[]> GetRepositoryUsers(string repositoryId);

        OperationResult<NdDocumentModel> GetDocumentInfo(string id, OptionalAttributes optionalAttributes = OptionalAttributes.None, CancellationToken? token = null);

        OperationResult<IList<NdDocumentModel>> GetDocumentsInfo(IList<string> ids, OptionalAttributes optionalAttributes = OptionalAttributes.None, CancellationToken? token = null);
    }
}
