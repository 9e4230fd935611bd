/*
 * Looks up a document's service region through the file explorer adapter on a worker thread. It
 * exposes the result as FlexStoreLocation, with IsVisible true only when the result is not blank.
 * Each call cancels the previous call's token, so a lookup that finishes late cannot overwrite a
 * newer result. The returned task is true only when the lookup ran for a non-empty id and was not
 * cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentLocation
{
    public class DocumentFlexStoreLocationsViewModel : ViewModelReactiveObject
    {
        private string flexStoreLocation;
        private bool isVisible;
        private INdFileExplorerAdapter ndFileExplorerAdapter;
        private IEchoingServiceAdapter echoingServiceAdapter;
        private CancellationTokenSource loadingCancellationTokenSource;

        public DocumentFlexStoreLocationsViewModel(INdFileExplorerAdapter ndFileExplorerAdapter,
                                                   IEchoingServiceAdapter echoingServiceAdapter)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.echoingServiceAdapter = echoingServiceAdapter;
        }

        public Task<bool> LoadFlexStoreLocation(string documentId)
        {
            // Cancelling before disposing marks the running lookup's captured token, which it
            // checks before publishing.
            loadingCancellationTokenSource?.Cancel();
            loadingCancellationTokenSource?.Dispose();

            loadingCancellationTokenSource = new CancellationTokenSource();
            var token = loadingCancellationTokenSource.Token;

            return Task.Run(() =>
            {
                // Both values are cleared at the start of every call, so a null or empty id leaves
                // the location blank and hidden.
                IsVisible = false;
                FlexStoreLocation = string.Empty;
                if (!string.IsNullOrEmpty(documentId))
                {
                    var result = ndFileExplorerAdapter.GetDocumentServiceRegion(documentId).ToResultOrException();
                    // The adapter call itself is not cancelled; only its result is dropped if a
                    // newer call or Dispose came in meanwhile.
                    if (!token.IsCancellationRequested)
                    {
                        FlexStoreLocation = result;
                        IsVisible = !string.IsNullOrWhiteSpace(result);
                        return true;
                    }
                }

                return false;

            });
        }

        public override void Dispose()
        {
            // Cancels any pending lookup so that its result is discarded instead of being
            // published after disposal.
            loadingCancellationTokenSource?.Cancel();
            loadingCancellationTokenSource?.Dispose();
            loadingCancellationTokenSource = null;

            base.Dispose();
        }

        public bool IsVisible { get => isVisible; set => this.RaiseAndSetIfChanged(ref isVisible, value); }

        public string FlexStoreLocation { get => flexStoreLocation; set => this.RaiseAndSetIfChanged(ref flexStoreLocation, value); }
    }
}
