using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Diagnostics;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Filters;
using ZentaNor.Client.Common.Contracts.Services;
using ZentaNor.Client.Common.Contracts.Services.FileSystem;
using ZentaNor.Client.Common.Contracts.Services.FileSystem.Cabinets;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public interface IOpenDocumentsInspector
    {
        void Check(
            CancellationToken token,
            OpenDocumentsCheckOptions options = default(OpenDocumentsCheckOptions));
    }
}
