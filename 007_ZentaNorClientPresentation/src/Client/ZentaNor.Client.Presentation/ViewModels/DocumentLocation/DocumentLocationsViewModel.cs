/*
 * Loads the tree of places a document is stored in and flattens it, depth first, into an
 * observable list of item view models that keep links to their parents. Each LoadLocation call
 * cancels the previous one, clears Locations, and publishes the new list only if it was not
 * cancelled meanwhile. Initialize supplies the command that the view exposes as
 * OnLocationSelected.
 */
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentLocation
{
    public class DocumentLocationsViewModel : ViewModelReactiveObject
    {
        private MtObservableCollection<DocumentLocationItemViewModel> locations;
        private readonly ViewModelFactory viewModelFactory;
        private INdFileExplorerAdapter ndFileExplorerAdapter;
        private CancellationTokenSource loadingCancellationTokenSource;
        private IReactiveCommand<object> onLocationSelected;

        public DocumentLocationsViewModel(ViewModelFactory viewModelFactory,
                                          INdFileExplorerAdapter ndFileExplorerAdapter)
        {
            this.viewModelFactory = viewModelFactory;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
        }

        public void Initialize(IReactiveCommand<object> onDocumentLocationSelected)
        {
            OnLocationSelected = onDocumentLocationSelected;
        }

        public Task<bool> LoadLocation(string documentId)
        {
            loadingCancellationTokenSource?.Cancel();
            loadingCancellationTokenSource?.Dispose();

            loadingCancellationTokenSource = new CancellationTokenSource();
            var token = loadingCancellationTokenSource.Token;

            return Task.Run(() =>
            {
                // Clearing first means no list from a previous document remains while loading, and
                // a null or empty id leaves Locations null.
                Locations = null;
                if (!string.IsNullOrEmpty(documentId))
                {
                    var viewModelsList = new MtObservableCollection<DocumentLocationItemViewModel>();
                    var locationsTree = ndFileExplorerAdapter.GetDocumentLocationsTree(documentId).ToResultOrException();
                    // The list is filled completely before it is assigned, so bindings receive one
                    // finished collection.
                    BuildViewModelsList(locationsTree, null, viewModelsList, token);
                    if (!token.IsCancellationRequested)
                    {
                        Locations = viewModelsList;
                        return true;
                    }
                }

                return false;

            });
        }

        /// <summary>
        /// This is a pre-order walk: each node is added before its children. For a root R whose
        /// children are A, which has child A1, and B, the list becomes R, A, A1, B, and each item's
        /// parent is the node it hangs under.
        /// </summary>
        private void BuildViewModelsList(LocationsTree locationsTree, DocumentLocationItemViewModel parent, MtObservableCollection<DocumentLocationItemViewModel> viewModelsList, CancellationToken cancellationToken)
        {
            // Stops as soon as cancellation is seen; LoadLocation then discards the partial list.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var viewModel = viewModelFactory.CreateDocumentLocationsItemViewModel(locationsTree, parent);
            viewModelsList.Add(viewModel);

            if (locationsTree.ChildItems != null)
            {
                // TakeWhile stops visiting further siblings once cancellation is requested.
                foreach (var item in locationsTree.ChildItems.TakeWhile(_ => !cancellationToken.IsCancellationRequested))
                {
                    BuildViewModelsList(item, viewModel, viewModelsList, cancellationToken);
                }
            }
        }

        public override void Dispose()
        {
            // Cancels any pending load so that its list is never published after disposal.
            loadingCancellationTokenSource?.Cancel();
            loadingCancellationTokenSource?.Dispose();
            loadingCancellationTokenSource = null;

            base.Dispose();
        }

        public IReactiveCommand<object> OnLocationSelected { get => onLocationSelected; private set => this.RaiseAndSetIfChanged(ref onLocationSelected, value); }

        public MtObservableCollection<DocumentLocationItemViewModel> Locations { get => locations; set => this.RaiseAndSetIfChanged(ref locations, value); }
    }
}
