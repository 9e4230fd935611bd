/*
 * Wraps the V1 sync REST resource on the client side. Each public method gets a fresh request
 * builder from the injected factory and hands it this controller, which exposes ApiVersion and
 * BaseUrlPart through IControllerMetadata. It then adds the method, path segments and parameters,
 * executes the request on the default client and returns the OperationResult. Replica
 * registration, container listing and repository status go as POST requests whose body carries an
 * action parameter. Per-replica reads and acknowledgements go as GET requests whose path is built
 * from replicaId, optionally containerId, and a fixed suffix.
 */
using System.Linq;
using DecoratorAddin.Attributes;
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.V1.Parameters;
using NdContainerStatus = ZentaNor.Rest.Client.DTO.NdContainerStatus;
using NdContainerTreeItem = ZentaNor.Rest.Client.DTO.NdContainerTreeItem;
using NdRepositoryStatus = ZentaNor.Rest.Client.DTO.NdRepositoryStatus;

namespace ZentaNor.Rest.V1.Controllers
{
    /// <summary>
    /// Implements ISync for callers and IControllerMetadata so that passing this to SetInitialData
    /// gives the builder the version and base part.
    /// </summary>
    public class Sync : ISync, IControllerMetadata
    {
        /// <summary>
        /// Get() is called once per public method, so no builder instance is shared between calls;
        /// the two fields are the only state this class holds.
        /// </summary>
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider       clientProvider;

        public Sync(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
        }

        public ApiVersion ApiVersion => ApiVersion.V1;

        /// <summary>
        /// Reuses SyncUriPart, so the same constant serves as the base part and as the change-list
        /// suffix in GetChangeList; editing it changes both.
        /// </summary>
        public string BaseUrlPart => SyncUriPart;

        /// <summary>
        /// Path suffixes appended after the replica and container segments to pick the
        /// sub-resource.
        /// </summary>
        private const string ContainerTreeUriPart = "tree";
        private const string AckUriPart           = "ack";
        private const string StateUriPart         = "state";
        private const string SyncUriPart          = "sync";
        private const string AlterUriPart         = "alter";

        /// <summary>
        /// Sends only the create-replica action and no id, and deserializes the response body as
        /// NdReplica.
        /// </summary>
        public OperationResult<NdReplica> GetReplica()
        {
            return this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddBodyParameter(new ActionParameter(ActionParameter.CreateReplica))
                .Build<NdReplica>()
                .Execute(this.clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Arguments are not guarded here and go into the body as given. The response is built as
        /// object and wrapped in a non-generic OperationResult, so any payload is dropped and only
        /// the outcome remains.
        /// </summary>
        public OperationResult RegisterReplica(string replicaId, string deviceName, string version, string deviceType)
        {
            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddBodyParameter(new ActionParameter(ActionParameter.Register))
                .AddBodyParameter(new IdParameter(replicaId))
                .AddBodyParameter(new NameParameter(deviceName))
                .AddBodyParameter(new RequestParameter<string>("version", version))
                .AddBodyParameter(new RequestParameter<string>("device", deviceType));

            return new OperationResult(request.Build<object>().Execute(this.clientProvider.GetDefaultClient()));
        }

        /// <summary>
        /// Same body shape as RegisterReplica; only the action value differs, so the server tells
        /// register from update by that parameter alone.
        /// </summary>
        public OperationResult UpdateReplica(string replicaId, string deviceName, string version, string deviceType)
        {
            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddBodyParameter(new ActionParameter(ActionParameter.Update))
                .AddBodyParameter(new IdParameter(replicaId))
                .AddBodyParameter(new NameParameter(deviceName))
                .AddBodyParameter(new RequestParameter<string>("version", version))
                .AddBodyParameter(new RequestParameter<string>("device", deviceType));

            return new OperationResult(request.Build<object>().Execute(this.clientProvider.GetDefaultClient()));
        }

        /// <summary>
        /// Lists containers through a POST carrying just the list action; the response is read as a
        /// plain string array.
        /// </summary>
        public OperationResult<string[]> GetTopSynchronizedContainers()
        {
            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddBodyParameter(new ActionParameter(ActionParameter.ListContainers));

            return request.Build<string[]>().Execute(this.clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Builds GET {replicaId}/tree?useLongName=..., returning one tree item per synchronized
        /// container.
        /// </summary>
        public OperationResult<NdContainerTreeItem[]> GetSynchronizedContainersTrees(
            string replicaId,
            bool useLongName = false)
        {
            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(replicaId)
                .AddUriPart(ContainerTreeUriPart)
                .AddQueryParameter(new UseLongNameParameter(useLongName));

            return request.Build<NdContainerTreeItem[]>().Execute(this.clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Targets {replicaId}/{containerId}/tree but returns a single item.
        /// </summary>
        public OperationResult<NdContainerTreeItem> GetContainerTree(
            string replicaId,
            string containerId,
            bool useLongName = false)
        {
            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(replicaId)
                .AddUriPart(containerId)
                .AddUriPart(ContainerTreeUriPart)
                .AddQueryParameter(new UseLongNameParameter(useLongName));

            // The server reply is parsed as an array and the converter keeps its first element.
            // For example, [a, b] gives a, while an empty array or null gives null. The converter
            // ignores its token, and CancellationToken.None is passed.
            return request.Build<NdContainerTreeItem>()
                .Execute<NdContainerTreeItem[]>(
                    this.clientProvider.GetDefaultClient(),
                    (trees, token) => trees?.FirstOrDefault(),
                    CancellationToken.None);
        }

        /// <summary>
        /// Acknowledges the container tree at {replicaId}/tree/ack with no container segment, and
        /// returns the per-container statuses the server reports.
        /// </summary>
        public OperationResult<NdContainerStatus[]> ConfirmContainerTree(string replicaId)
        {
            Guard.NotNullOrEmpty(() => replicaId, replicaId);

            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(replicaId)
                .AddUriPart(ContainerTreeUriPart)
                .AddUriPart(AckUriPart);

            return request.Build<NdContainerStatus[]>().Execute(this.clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Both ids are checked before the request is built, so a null or empty id fails before any
        /// HTTP call.
        /// </summary>
        public OperationResult<NdSyncedContainerState> GetSynchronizedContainerState(
            string replicaId,
            string containerId)
        {
            Guard.NotNullOrEmpty(() => replicaId, replicaId);
            Guard.NotNullOrEmpty(() => containerId, containerId);

            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(replicaId)
                .AddUriPart(containerId)
                .AddUriPart(StateUriPart);

            return request.Build<NdSyncedContainerState>().Execute(this.clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Reads pending change commands from {replicaId}/{containerId}/sync.
        /// </summary>
        public OperationResult<NdChangeCommand[]> GetChangeList(
            string replicaId,
            string containerId,
            int serverAddCount,
            string extensionsToFilter,
            CancellationToken token    = default(CancellationToken),
            bool useLongName = false)
        {
            Guard.NotNullOrEmpty(() => replicaId, replicaId);
            Guard.NotNullOrEmpty(() => containerId, containerId);

            // serverAddCount is sent as its ToString text, for example 25 becomes serverAdd=25.
            // useLongName is always sent, even when false.
            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(replicaId)
                .AddUriPart(containerId)
                .AddUriPart(SyncUriPart)
                .AddQueryParameter(new RequestParameter<string>("serverAdd", serverAddCount.ToString()))
                .AddQueryParameter(new UseLongNameParameter(useLongName));

            // filterOut is omitted entirely for null, empty or whitespace-only input, so a string
            // such as "  " adds no filter parameter.
            if (!string.IsNullOrWhiteSpace(extensionsToFilter))
            {
                request.AddQueryParameter(new RequestParameter<string>("filterOut", extensionsToFilter));
            }

            // The token parameter is not passed on here; Execute receives only the client.
            return request
                .Build<NdChangeCommand[]>()
                .Execute(this.clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Sends the replica id in the body rather than in the path, unlike the GET methods.
        /// </summary>
        public OperationResult<NdRepositoryStatus[]> GetRepositoriesStatus(string replicaId)
        {
            Guard.NotNullOrEmpty(() => replicaId, replicaId);

            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddBodyParameter(new IdParameter(replicaId))
                .AddBodyParameter(new ActionParameter(ActionParameter.RepositoryStatus));

            return request.Build<NdRepositoryStatus[]>().Execute(this.clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Only the container id goes in the body under the name "container"; no replica id is
        /// sent.
        /// </summary>
        public OperationResult AddContainerToSynchronization(string containerID)
        {
            Guard.NotNullOrEmpty(() => containerID, containerID);

            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddBodyParameter(new RequestParameter<string>("container", containerID))
                .AddBodyParameter(new ActionParameter(ActionParameter.AddContainer));

            // The object result is wrapped so that the caller sees only success or failure.
            return new OperationResult(request.Build<object>().Execute(this.clientProvider.GetDefaultClient()));
        }

        /// <summary>
        /// Mirrors AddContainerToSynchronization, with the remove action in place of the add
        /// action.
        /// </summary>
        public OperationResult RemoveContainerFromSynchronization(string containerID)
        {
            Guard.NotNullOrEmpty(() => containerID, containerID);

            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddBodyParameter(new RequestParameter<string>("container", containerID))
                .AddBodyParameter(new ActionParameter(ActionParameter.RemoveContainer));

            return new OperationResult(request.Build<object>().Execute(this.clientProvider.GetDefaultClient()));
        }

        /// <summary>
        /// Thin wrapper that selects the add command and leaves the checks and request building to
        /// AlterSyncList.
        /// </summary>
        public OperationResult<AlterSyncListResult> AddDocumentsToSynchronization(
            string replicaId,
            string containerId,
            string documentsIds)
        {
            return this.AlterSyncList(
                replicaId,
                containerId,
                documentsIds,
                CommandParameter.AddToSyncListCommand);
        }

        /// <summary>
        /// Same as AddDocumentsToSynchronization except for the command, so both share one request
        /// shape.
        /// </summary>
        public OperationResult<AlterSyncListResult> RemoveDocumentsFromSynchronization(
            string replicaId,
            string containerId,
            string documentsIds)
        {
            return this.AlterSyncList(
                replicaId,
                containerId,
                documentsIds,
                CommandParameter.RemoveFromSyncListCommand);
        }

        /// <summary>
        /// Acknowledges at {replicaId}/{containerId}/ack. This differs from ConfirmContainerTree,
        /// whose path is {replicaId}/tree/ack without a container segment.
        /// </summary>
        public OperationResult ConfirmChangeList(
            string replicaId,
            string containerId)
        {
            Guard.NotNullOrEmpty(() => replicaId, replicaId);
            Guard.NotNullOrEmpty(() => containerId, containerId);

            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(replicaId)
                .AddUriPart(containerId)
                .AddUriPart(AckUriPart);

            return new OperationResult(request.Build<object>().Execute(this.clientProvider.GetDefaultClient()));
        }

        /// <summary>
        /// All three inputs must be non-empty. The request is a POST to
        /// {replicaId}/{containerId}/alter with the command and the document ids as body
        /// parameters. documentsIds is sent unchanged as one string under "envId", so any separator
        /// inside it is up to the caller.
        /// </summary>
        [Ignore]
        private OperationResult<AlterSyncListResult> AlterSyncList(
            string replicaId,
            string containerId,
            string documentsIds,
            string command)
        {
            Guard.NotNullOrEmpty(() => replicaId, replicaId);
            Guard.NotNullOrEmpty(() => containerId, containerId);
            Guard.NotNullOrEmpty(() => documentsIds, documentsIds);

            var request = this.requestBuilderFactory
                .Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddUriPart(replicaId)
                .AddUriPart(containerId)
                .AddUriPart(AlterUriPart)
                .AddBodyParameter(new CommandParameter(command))
                .AddBodyParameter(new RequestParameter<string>("envId", documentsIds));

            // The reply is deserialized as AlterSyncListResult and returned unwrapped, unlike the
            // other POST methods, which discard their payload.
            return request.Build<AlterSyncListResult>().Execute(this.clientProvider.GetDefaultClient());
        }
    }
}
