/*
 * Declares a sealed partial Nancy module whose only state is four readonly service references,
 * which are fixed once the module is constructed.
 */
using ZentaNor.NdClick.Contracts.Enums;
using ZentaNor.NdClick.Contracts.Exceptions;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;
using ZentaNor.NdClick.Contracts.Operation.Document;
using ZentaNor.NdClick.Contracts.Helpers;
using Nancy;
using ZentaNor.NdClickServer.Helpers;
#pragma warning disable 1591

namespace ZentaNor.NdClickServer.Modules
{
    public sealed partial class DocumentModule : NancyModule
    {
        /// <summary>
        /// Because these fields are readonly, they can be assigned only in a constructor or field
        /// initializer, so the module cannot swap them later.
        /// </summary>
        private readonly IDocumentService documentService;
        private readonly IOfflineModeManager offlineModeManager;
        private readonly INdClickLogger Logger;
        private readonly IDownloadRequestsProcessor downloadRequestsProcessor;
    }
}
