/*
 * Declares a contract for checking open documents under a cancellation token.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using System.Threading;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public interface IOpenDocumentsInspector
    {
        /// <summary>
        /// options defaults to default(OpenDocumentsCheckOptions), so a caller can pass only the
        /// token.
        /// </summary>
        void Check(
            CancellationToken token,
            OpenDocumentsCheckOptions options = default(OpenDocumentsCheckOptions));
    }
}
