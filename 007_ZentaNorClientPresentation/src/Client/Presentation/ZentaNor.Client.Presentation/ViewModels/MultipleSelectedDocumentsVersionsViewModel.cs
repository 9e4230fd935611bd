/*
 * Backs a dialog where the user picks versions and attachments of several selected documents at
 * once. SetDocuments supplies the documents and selects the first one. Each selection change
 * starts background loads of that document's versions and attachments through the file explorer
 * adapter. An unfinished load is cancelled when a newer selection replaces it or the view unloads.
 * Results fill the document's Versions and Attachments collections and set the loading, failure
 * and empty flags the view binds to. The version information dialog can change the official
 * version or label, which reloads the versions and keeps the user's check marks before OK closes
 * the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;
using FileNameInfo = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameInfo;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class MultipleSelectedDocumentsVersionsViewModel : DialogReactiveObject
    {
        private readonly IInjectionContainer container;
        private readonly IDialogFactory dialogFactory;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IMessageProvider messageProvider;
        /// <summary>
        /// Scheduler that Observable.Start uses to run the adapter's version and attachment calls,
        /// so they run apart from the subscribing thread.
        /// </summary>
        private readonly IScheduler asyncSchedulerInstance;

        private DocumentVersionsAndAttachmentsViewModel selectedDocument;
        private bool versionsLoaded;
        private bool attachmentsLoaded;
        private string documentTypeFilter;
        private bool isNoAttachments;
        /// <summary>
        /// Registered lazily by whichever load starts first, at most once, so that every UserError
        /// raised while loading is answered with CancelOperation. It is disposed when the view
        /// unloads.
        /// </summary>
        private IDisposable userErrorHandler;
        private bool isVersionsLoadFailed;
        private bool isAttachmentsLoadFailed;
        private bool shouldRefreshDocumentList;
        /// <summary>
        /// Numbers of the versions that were checked just before a refresh, so OnVersionsLoaded can
        /// check them again in the reloaded list.
        /// </summary>
        private List<int> checkedVersionsToRestore = new List<int>();
        private bool isSomeVersionOrAttachmentSelected;
        private string okButtonCaption;

        public MultipleSelectedDocumentsVersionsViewModel(IInjectionContainer container, IDialogFactory dialogFactory,
           INdFileExplorerAdapter ndFileExplorerAdapter, IExceptionLogger exceptionLogger,
           ViewModelFactory viewModelFactory, IMessageProvider messageProvider, IScheduler asyncSchedulerInstance)
        {
            this.container = container;
            this.dialogFactory = dialogFactory;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.exceptionLogger = exceptionLogger;
            this.viewModelFactory = viewModelFactory;
            this.messageProvider = messageProvider;
            this.asyncSchedulerInstance = asyncSchedulerInstance;

            // ObservableForProperty skips the current value, so StartWith(false) keeps OK disabled
            // until some version or attachment is first checked.
            var canOk = this.ObservableForProperty(x => x.IsSomeVersionOrAttachmentSelected)
                .Select(change => change.Value).StartWith(false);

            OkCommand = ReactiveCommand.Create(canOk);
            OkCommand.SubscribeSafe(_ => OnOk(), exceptionLogger);

            ViewUnloaded = ReactiveCommand.Create();
            ViewUnloaded.SubscribeSafe(_ => OnViewUnloaded(), exceptionLogger);

            // The static parameters persisted under this type's name are reused, or the built-in
            // defaults when none were saved; OnViewUnloaded writes them back.
            DialogVisualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(GetType().Name) ?? DialogVisualParameters.MultipleSelectedDocumentsVersionsDialog;

            // Runs on a change of either the selection or the refresh flag and always clears the
            // failure flag. A load starts only for a non-null document whose Versions are still
            // null, or when a refresh was requested. For example, returning to a document whose
            // versions already loaded only resets the flag.
            this.WhenAnyValue(vm => vm.SelectedDocument, vm => vm.ShouldRefreshDocumentList).Do(tuple => IsVersionsLoadFailed = false)
                .Where(change => change.Item1 != null && (change.Item1.Versions == null || change.Item2)).Do(tuple =>
                {
                    IsVersionsLoaded = false;

                    if (userErrorHandler == null)
                    {
                        userErrorHandler = UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation));
                    }
                })
                .Select(change => LoadVersions(change.Item1)).Switch().SubscribeOn(RxApp.MainThreadScheduler)
                .SubscribeUISafe(documentWithVersions =>
                {
                    // Switch unsubscribes the previous load as soon as a newer one starts, so only
                    // the latest selection's result arrives here; that unsubscription cancels the
                    // unfinished adapter operation inside LoadVersions.
                    OnVersionsLoaded(documentWithVersions.Item1, documentWithVersions.Item2);
                }, exceptionLogger);

            // Attachments react only to the selection, not to the refresh flag. IsNoAttachments
            // becomes true only when the attachments are already loaded and empty; a null or
            // unloaded collection shows as "not empty" while loading.
            this.WhenAnyValue(vm => vm.SelectedDocument).Do(document =>
            {
                if (document == null || document.Attachments == null || document.Attachments.Items.Count > 0)
                {
                    IsNoAttachments = false;
                }
                else
                {
                    IsNoAttachments = true;
                }

                IsAttachmentsLoadFailed = false;
            })
                .Where(document => document != null && document.Attachments == null).Do(tuple =>
                {
                    IsAttachmentsLoaded = false;

                    if (userErrorHandler == null)
                    {
                        userErrorHandler = UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation));
                    }
                })
                .Select(LoadAttachments).Switch().SubscribeUISafe(documentWithAttachments =>
                {
                    IsAttachmentsLoaded = true;

                    // Null means the load failed: the call threw, or it returned neither a result
                    // nor success.
                    if (documentWithAttachments.Item2 == null)
                    {
                        IsAttachmentsLoadFailed = true;
                        return;
                    }

                    // An empty result is still stored as a collection, so selecting the same
                    // document again does not start another load.
                    if (documentWithAttachments.Item2.Count == 0)
                    {
                        IsNoAttachments = true;
                        documentWithAttachments.Item1.Attachments = new MultiCheckedCollectionViewModel(documentWithAttachments.Item2);
                        return;
                    }

                    documentWithAttachments.Item1.Attachments = new MultiCheckedCollectionViewModel(documentWithAttachments.Item2);
                }, exceptionLogger);

            // Default caption; the public setter lets the code that opens the dialog change it.
            OkButtonCaption = Resources.InsertButtonCaption;
        }

        /// <summary>
        /// Both a null list and an empty list count as a failed load. Check marks are restored only
        /// on the refresh path, and version numbers no longer in the new list are skipped.
        /// </summary>
        private void OnVersionsLoaded(DocumentVersionsAndAttachmentsViewModel document,
            IList<VersionItemViewModel> versionslist)
        {
            IsVersionsLoaded = true;
            if (versionslist.NullCheck(i => i.Count > 0, false))
            {
                if (ShouldRefreshDocumentList && checkedVersionsToRestore.Count != 0)
                {
                    checkedVersionsToRestore.ForEach(num =>
                    {
                        versionslist.FirstOrDefault(ver => ver.VersionItem.Number == num).NullCheck(version =>
                                version.IsChecked = true);
                    });
                }

                document.Versions = new MultiCheckedCollectionViewModel(versionslist);
            }
            else
            {
                IsVersionsLoadFailed = true;
            }

            // Ends refresh mode, so later selection changes load only documents whose Versions are
            // still null.
            ShouldRefreshDocumentList = false;
        }

        public DialogResult Result { get; set; }

        public IList<DocumentVersionsAndAttachmentsViewModel> Documents { get; set; }

        /// <summary>
        /// Requires Documents to have been set; Count on a null list throws.
        /// </summary>
        public int DocumentsCount => Documents.Count;

        public DocumentVersionsAndAttachmentsViewModel SelectedDocument
        {
            get => selectedDocument;
            set => this.RaiseAndSetIfChanged(ref selectedDocument, value);
        }

        public bool ShouldRefreshDocumentList
        {
            get => shouldRefreshDocumentList;
            set => this.RaiseAndSetIfChanged(ref shouldRefreshDocumentList, value);
        }

        public bool IsVersionsLoaded
        {
            get => versionsLoaded;
            set => this.RaiseAndSetIfChanged(ref versionsLoaded, value);
        }

        public bool IsAttachmentsLoaded
        {
            get => attachmentsLoaded;
            set => this.RaiseAndSetIfChanged(ref attachmentsLoaded, value);
        }

        public bool IsNoAttachments
        {
            get => isNoAttachments;
            set => this.RaiseAndSetIfChanged(ref isNoAttachments, value);
        }

        public bool IsVersionsLoadFailed
        {
            get => isVersionsLoadFailed;
            set => this.RaiseAndSetIfChanged(ref isVersionsLoadFailed, value);
        }

        public bool IsAttachmentsLoadFailed
        {
            get => isAttachmentsLoadFailed;
            set => this.RaiseAndSetIfChanged(ref isAttachmentsLoadFailed, value);
        }

        public string DocumentTypeFilter
        {
            get => documentTypeFilter;
            set => this.RaiseAndSetIfChanged(ref documentTypeFilter, value);
        }

        public bool IsSomeVersionOrAttachmentSelected
        {
            get => isSomeVersionOrAttachmentSelected;
            set => this.RaiseAndSetIfChanged(ref isSomeVersionOrAttachmentSelected, value);
        }

        /// <summary>
        /// Static, so every instance of this dialog shares one set of visual parameters.
        /// </summary>
        public static DialogVisualParameters DialogVisualParameters { get; set; }

        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        /// <summary>
        /// Set when the version information dialog changed the official version or the label, which
        /// tells the caller that its document data is out of date.
        /// </summary>
        public bool ShouldUpdateDocumentsOnDialogClose { get; private set; }

        public IReactiveCommand<object> OkCommand { get; private set; }
        /// <summary>
        /// When true, OnOk asks for confirmation before closing if a checked-out document has
        /// anything checked.
        /// </summary>
        public bool ShouldConfirmCheckedOutDocuments { get; set; }

        public string OkButtonCaption
        {
            get => okButtonCaption;
            set => this.RaiseAndSetIfChanged(ref okButtonCaption, value);
        }

        /// <summary>
        /// A null or empty list is ignored and Documents keeps its earlier value. Selecting the
        /// first document starts its loads. Each document's selection text is watched so that OK
        /// enablement follows the check marks.
        /// </summary>
        public void SetDocuments(IList<DocumentVersionsAndAttachmentsViewModel> documents)
        {
            if (documents != null && documents.Count != 0)
            {
                Documents = documents;
                SelectedDocument = Documents.First();
                foreach (var documentViewModel in Documents)
                {
                    documentViewModel.ObservableForProperty(d => d.SelectedVersionsAndAttachmentsText)
                        .SubscribeUISafe(_ => CheckItemsOnSelection(), exceptionLogger);
                }
            }
        }

        /// <summary>
        /// OK is enabled as soon as any one document reports non-empty selection text.
        /// </summary>
        private void CheckItemsOnSelection()
        {
            IsSomeVersionOrAttachmentSelected =
                Documents.Any(d => !string.IsNullOrEmpty(d.SelectedVersionsAndAttachmentsText));
        }

        /// <summary>
        /// Disposes the UserError handler only if a load registered one, then saves the dialog's
        /// visual parameters. The loads stop on their own through TakeUntil(ViewUnloaded).
        /// </summary>
        private void OnViewUnloaded()
        {
            userErrorHandler.NullCheck(d => d.Dispose());
            ndFileExplorerAdapter.SaveDialogViewProperties(GetType().Name, DialogVisualParameters);
        }

        /// <summary>
        /// Each subscription gets its own operation id, runs GetVersionsList on the async scheduler
        /// and records completion. Disposing the subscription before completion cancels that
        /// operation. Any error is logged and turned into a (document, null) result, so the outer
        /// Switch stream keeps running after a failure.
        /// </summary>
        private IObservable<Tuple<DocumentVersionsAndAttachmentsViewModel, IList<VersionItemViewModel>>> LoadVersions(
            DocumentVersionsAndAttachmentsViewModel document)
        {
            return Observable.Create<Tuple<DocumentVersionsAndAttachmentsViewModel, IList<VersionItemViewModel>>>(
                    observer =>
                    {
                        var isCompleted = false;
                        var operationId = Guid.NewGuid().ToString();

                        var subscription = Observable.Start(
                                () => ndFileExplorerAdapter.GetVersionsList(document.Document.Model.Id, operationId),
                                asyncSchedulerInstance)
                            .Do(_ => { }, () => isCompleted = true).Select(versionsListResult =>
                            {
                                IList<VersionItemViewModel> versionsList = null;

                                // The cast to OperationResult exposes IsSuccessful; when the call
                                // fails or returns null, versionsList stays null and
                                // OnVersionsLoaded reports failure.
                                if (versionsListResult != null && ((OperationResult)versionsListResult).IsSuccessful)
                                {
                                    var list = versionsListResult.Result.Items.Select(i =>
                                    {
                                        // Every version gets its own ShowVersionInfoCommand; a
                                        // parameter that is not a VersionItemViewModel is ignored.
                                        var version = new VersionItemViewModel(i, document.Document, DocumentTypeFilter)
                                        {
                                            ShowVersionInfoCommand = ReactiveCommand.Create()
                                        };

                                        version.ShowVersionInfoCommand.Select(param => param as VersionItemViewModel)
                                            .Where(ver => ver != null).SubscribeUISafe(ver =>
                                            {
                                                ShowVersionInformationDialog(ver);
                                            }, exceptionLogger);

                                        return version;
                                    }).ToList();

                                    // Moves the official version to the front. When no item is
                                    // official, which includes an empty list, First throws, and
                                    // Catch below turns that into a failed load.
                                    var official = list.First(item => item.VersionItem.IsOfficial);
                                    list.Remove(official);
                                    list.Insert(0, official);

                                    versionsList = new List<VersionItemViewModel>(list);
                                }

                                return Tuple.Create(document, versionsList);
                            }).TakeUntil((IObservable<object>)ViewUnloaded).Subscribe(observer);

                        return Disposable.Create(() =>
                        {
                            subscription.Dispose();
                            // Cancels only an adapter call that has not completed. A failure to
                            // cancel is logged and not rethrown, so disposal itself never throws
                            // from here.
                            if (!isCompleted)
                            {
                                try
                                {
                                    ndFileExplorerAdapter.CancelOperation(operationId);
                                }
                                catch (Exception ex)
                                {
                                    exceptionLogger.Log(ex);
                                }
                            }
                        });
                    }).Catch((Exception ex) =>
                {
                    exceptionLogger.Log(ex);
                    return Observable.Return(Tuple.Create(document, (IList<VersionItemViewModel>)null));
                });
        }

        /// <summary>
        /// Follows the same pattern as LoadVersions, with three outcomes. A result becomes
        /// attachment view models tagged with the document's id and identifier. A successful call
        /// without a result becomes an empty list. Anything else becomes null, which the caller
        /// treats as a load failure.
        /// </summary>
        private IObservable<Tuple<DocumentVersionsAndAttachmentsViewModel, IList<AttachmentItemViewModel>>>
            LoadAttachments(DocumentVersionsAndAttachmentsViewModel document)
        {
            return Observable.Create<Tuple<DocumentVersionsAndAttachmentsViewModel, IList<AttachmentItemViewModel>>>(
                    observer =>
                    {
                        var isCompleted = false;
                        var operationId = Guid.NewGuid().ToString();

                        var subscription = Observable.Start(
                                () => ndFileExplorerAdapter.GetAttachments(document.Document.Model.Id, operationId),
                                asyncSchedulerInstance)
                            .Do(_ => { }, () => isCompleted = true).Select(_ =>
                            {
                                IList<AttachmentItemViewModel> attachmentsList = null;
                                if (_ != null && _.HasResult)
                                {
                                    attachmentsList = new List<AttachmentItemViewModel>(
                                        _.Result.Select(a => new AttachmentItemViewModel(a, exceptionLogger, DocumentTypeFilter)
                                        {
                                            FileItemId = document.Document.Model.Id,
                                            FileItemIdentifier = document.Document.Model.Identifier
                                        }));
                                }
                                else if (_ != null && ((OperationResult)_).IsSuccessful)
                                {
                                    attachmentsList = new List<AttachmentItemViewModel>();
                                }

                                return Tuple.Create(document, attachmentsList);
                            }).TakeUntil((IObservable<object>)ViewUnloaded).Subscribe(observer);

                        return Disposable.Create(() =>
                        {
                            subscription.Dispose();
                            if (!isCompleted)
                            {
                                try
                                {
                                    ndFileExplorerAdapter.CancelOperation(operationId);
                                }
                                catch (Exception ex)
                                {
                                    exceptionLogger.Log(ex);
                                }
                            }
                        });
                    }).Catch((Exception ex) =>
                {
                    exceptionLogger.Log(ex);
                    return Observable.Return(Tuple.Create(document, (IList<AttachmentItemViewModel>)null));
                });
        }

        /// <summary>
        /// Opens the information dialog for the selected document and the given version number.
        /// Changes are applied only when the dialog returns a value and reports no loading errors.
        /// </summary>
        private void ShowVersionInformationDialog(VersionItemViewModel versionInfoViewModel)
        {
            var dialogViewModel =
                viewModelFactory.CreateVersionInformationDialogViewModel(SelectedDocument.Document.Model.Id,
                    versionInfoViewModel.VersionItem.Number);
            if (
                dialogFactory.ShowDialog<VersionInformationDialog>(dialogViewModel).HasValue &&
                (dialogViewModel.VersionInformationLoadedWithErrors == false)
            )
            {
                // The edited description is copied back only when it differs from the one the
                // dialog loaded.
                if (versionInfoViewModel.Description !=
                    dialogViewModel.VersionInfo.NullCheck(des => des.Description))
                {
                    versionInfoViewModel.Description = dialogViewModel.Description;
                }

                // A new official version or label updates the document model. A different
                // extension also rebuilds the file item view model so that it reflects the new
                // extension.
                if (dialogViewModel.WasOfficialVersionChanged || dialogViewModel.WasVersionLabelChanged)
                {
                    SelectedDocument.Document.Model.LastModified = dialogViewModel.VersionInfo.Modified;
                    SelectedDocument.Document.Model.Version = dialogViewModel.VersionInfo.Number;
                    SelectedDocument.Document.Model.VersionLabel = dialogViewModel.VersionInfo.VersionLabel;

                    if (((FileNameInfo)SelectedDocument.Document.Model).Extension != dialogViewModel.VersionInfo.Extension)
                    {
                        ((FileNameInfo)SelectedDocument.Document.Model).Extension = dialogViewModel.VersionInfo.Extension;
                        SelectedDocument.Document =
                            viewModelFactory.CreateFileItemViewModel(SelectedDocument.Document.Model);
                    }

                    // Records the current check marks before the reload. For example, if versions
                    // 3 and 5 are checked, the list becomes {3, 5} and both are checked again
                    // after the versions reload.
                    checkedVersionsToRestore = SelectedDocument.Versions.Items.Where(item => item.IsChecked)
                        .Select(item => ((VersionItemViewModel)item).VersionItem.Number).ToList();

                    // Triggers the version pipeline in the constructor to reload the selected
                    // document's versions.
                    ShouldRefreshDocumentList = true;
                    ShouldUpdateDocumentsOnDialogClose = true;
                }
            }
        }

        private void OnOk()
        {
            // Confirmation is needed only when the flag is set and some checked-out document has
            // at least one checked version or attachment; documents with no loaded collections
            // count as unchecked.
            if (ShouldConfirmCheckedOutDocuments && Documents.Any(document => document.Document.Model.IsCheckedOut
                && (document.Versions.NullCheck(i => i.Items.Any(j => j.IsChecked), false)
                || document.Attachments.NullCheck(i => i.Items.Any(j => j.IsChecked), false))))
            {
                var isConfirmed = Tools.DocumentCheckedOutConfirmationHelper.ShowDocumentCheckedOutConfirmationMessage(messageProvider,
                    Resources.DocumentCheckedOutConfirmation);
                if (!isConfirmed)
                {
                    // Declining leaves the dialog open and Result unchanged.
                    return;
                }
            }
            Result = DialogResult.Yes;

            // Result is set before the close command runs, so the code that opened the dialog
            // reads Yes once it closes.
            CloseDialogCommand.Execute(true);
        }
    }
}
