/*
 * Presents a list of Outlook mail items and keeps their check boxes in step with a quick-selection
 * rule (messages, attachments, or both). Callers set OutlookItemsList before calling
 * InitializeQuickSelectionRule, which reads it at once. InitializeSubscriptions wires the ClearAll
 * command, the rule observer and the list observer. Two rule values are kept: the selected one,
 * bound to the UI, and the active one, last applied to the items, so that a rule change can undo
 * the old rule before applying the new one. Any item change re-checks whether the selected rule
 * still holds and drops it if not.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class OutlookDocumentsListViewModel : ViewModelReactiveObject
    {
        private readonly IExceptionLogger exceptionLogger;

        private IReactiveList<MailItemViewModel> outlookItemsList;
        /// <summary>
        /// Bound value chosen in the UI; may differ briefly from activeQuickSelectionRule while the
        /// observer in InitializeSubscriptions runs.
        /// </summary>
        private QuickSelectionRule? selectedQuickSelectionRule;
        /// <summary>
        /// Rule whose selections are currently applied to the items; the observer cancels it before
        /// applying a new one, and null means nothing needs cancelling.
        /// </summary>
        private QuickSelectionRule? activeQuickSelectionRule;

        /// <summary>
        /// List of all attachments included in <see cref="OutlookItemsList"/>. 
        /// </summary>
        /// <remarks>
        /// Copy of all <see cref="MailItemViewModel"/> objects except the first object (email message) of every <see cref="MailItemViewModel.Attachments"/> collections.
        /// </remarks>
        private IReactiveList<MailItemViewModel> outlookAttachmentsItemsList;

        /// <summary>
        /// List of all email messages included in <see cref="OutlookItemsList"/>. 
        /// </summary>
        /// <remarks>
        /// Copy of all first <see cref="MailItemViewModel"/> in every <see cref="MailItemViewModel.Attachments"/> collections.
        /// </remarks>
        private IReactiveList<MailItemViewModel> outlookMessageTextItemsList;

        private bool isQuickSelectionEnabled;
        private bool isItemSelectionChangeFunctionalityEnabled;

        public OutlookDocumentsListViewModel(IExceptionLogger exceptionLogger)
        {
            this.exceptionLogger = exceptionLogger;
        }

        /// <summary>
        /// A single item is checked outright and its selection locked; no rule is set in that case,
        /// so SelectedQuickSelectionRule keeps its prior value. Otherwise both rule fields are set
        /// together. If subscriptions already exist, the observer then cancels and re-applies that
        /// same rule on the top-level items.
        /// </summary>
        public void InitializeQuickSelectionRule(QuickSelectionRule rule)
        {
            if (OutlookItemsList.Count == 1)
            {
                OutlookItemsList.First().IsChecked = true;
                IsItemSelectionChangeFunctionalityEnabled = false;
            }
            else
            {
                IsItemSelectionChangeFunctionalityEnabled = true;
                // Enabled only when nothing is disabled and at least one item has attachments. For
                // example, two enabled items with one attachment between them give true. One
                // disabled attachment anywhere gives false, and the rule falls back to Messages.
                IsQuickSelectionEnabled = (!OutlookItemsList.Any(item => !item.IsEnabled || item.Attachments.Any(attachment => !attachment.IsEnabled)))
                      && OutlookItemsList.Any(item => item.Attachments.Any());

                if (!IsQuickSelectionEnabled)
                {
                    activeQuickSelectionRule = QuickSelectionRule.Messages;
                    SelectedQuickSelectionRule = QuickSelectionRule.Messages;
                }
                else
                {
                    activeQuickSelectionRule = rule;
                    SelectedQuickSelectionRule = rule;
                }
            }
        }

        public void InitializeSubscriptions()
        {
            ClearAll = ReactiveCommand.Create();
            ClearAll.SubscribeUISafe(_ =>
            {
                foreach (var item in OutlookItemsList)
                {
                    item.ClearSelections();
                }

                ResetQuickSelectionRule();
            }, exceptionLogger).DisposeWith(this);

            // skipInitial avoids acting on the value present at subscription time. Only real
            // changes cancel and apply rules.
            this.ObservableForProperty(vm => vm.SelectedQuickSelectionRule, skipInitial: true)
                .SubscribeUISafe(_ =>
                {
                    // Rules are applied only to top-level items; each one is left to handle its
                    // own attachments.
                    var filesToProcess = OutlookItemsList.Where(item => !item.IsAttachment).ToList();

                    if (activeQuickSelectionRule.HasValue)
                    {
                        foreach (var file in filesToProcess)
                        {
                            file.CancelSelectionRule(activeQuickSelectionRule.Value);
                        }
                    }

                    if (SelectedQuickSelectionRule.HasValue)
                    {
                        foreach (var file in filesToProcess)
                        {
                            file.ApplySelectionRule(SelectedQuickSelectionRule.Value);
                        }
                    }

                    // Records what is now applied, so the next change cancels exactly this rule.
                    // When the new value is null, nothing is applied and the next change cancels
                    // nothing.
                    activeQuickSelectionRule = SelectedQuickSelectionRule;
                }, exceptionLogger)
                .DisposeWith(this);

            // Runs each time a non-null list is assigned, rebuilding the attachment and
            // message-text copies so the Is...Checked helpers read the current list.
            this.WhenAnyValue(vm => vm.OutlookItemsList)
                .Where(list => list != null)
                .SubscribeUISafe(_ =>
                {
                    outlookAttachmentsItemsList = new ReactiveList<MailItemViewModel>() { ChangeTrackingEnabled = true };
                    outlookAttachmentsItemsList.AddRange(OutlookItemsList.SelectMany(i => i.Attachments.Skip(1)).ToList());

                    outlookMessageTextItemsList = new ReactiveList<MailItemViewModel>() { ChangeTrackingEnabled = true };
                    outlookMessageTextItemsList.AddRange(OutlookItemsList.SelectMany(i => i.Attachments.Take(1)).ToList());

                    // Any change from the three lists leads to RecalculateQuickSelectionType; the
                    // value emitted does not matter, only that a change happened.
                    Observable.Merge(
                            outlookAttachmentsItemsList.ItemChanged,
                            outlookMessageTextItemsList.ItemChanged,
                            OutlookItemsList.ItemChanged)
                        .Select(__ => true)
                        .SubscribeUISafe(__ =>
                        {
                            RecalculateQuickSelectionType();
                        }, exceptionLogger);
                }, exceptionLogger)
                .DisposeWith(this);
        }


        public IReactiveCommand<object> ClearAll { get; private set; }

        public IReactiveList<MailItemViewModel> OutlookItemsList
        {
            get => outlookItemsList;
            set => this.RaiseAndSetIfChanged(ref outlookItemsList, value);
        }

        public QuickSelectionRule? SelectedQuickSelectionRule
        {
            get => selectedQuickSelectionRule;
            set => this.RaiseAndSetIfChanged(ref selectedQuickSelectionRule, value);
        }

        public bool IsQuickSelectionEnabled
        {
            get => isQuickSelectionEnabled;
            set => this.RaiseAndSetIfChanged(ref isQuickSelectionEnabled, value);
        }

        public bool IsItemSelectionChangeFunctionalityEnabled
        {
            get => isItemSelectionChangeFunctionalityEnabled;
            set => this.RaiseAndSetIfChanged(ref isItemSelectionChangeFunctionalityEnabled, value);
        }

        private void ResetQuickSelectionRule()
        {
            // The active rule is cleared first, so the observer triggered by the next line finds
            // nothing to cancel and leaves the item selections as they are.
            activeQuickSelectionRule = null;
            SelectedQuickSelectionRule = null;
        }

        private void RecalculateQuickSelectionType()
        {
            if (SelectedQuickSelectionRule == null)
            {
                return;
            }

            // A rule is dropped once the items it covers are not all checked. For example, with
            // Attachments selected, unchecking one attachment resets the rule to null while the
            // other checks stay.
            if (SelectedQuickSelectionRule == QuickSelectionRule.Messages && !IsAllMessagesChecked() ||
                SelectedQuickSelectionRule == QuickSelectionRule.MessagesAndAttachments && !IsAllAttachmentsAndMessagesChecked() ||
                SelectedQuickSelectionRule == QuickSelectionRule.Attachments && !IsAllAttachmentsChecked())
            {
                ResetQuickSelectionRule();
            }
        }   

        private bool IsAllMessagesChecked()
        {
            // GetValueOrDefault makes a null IsChecked count as unchecked. An empty sequence
            // passes All, so with no top-level items this returns true.
            return OutlookItemsList.Where(item => !item.IsAttachment).All(item => item.IsChecked.GetValueOrDefault());
        }

        private bool IsAllAttachmentsChecked()
        {
            return outlookAttachmentsItemsList.All(e => e.IsChecked.GetValueOrDefault());
        }

        private bool IsAllAttachmentsAndMessagesChecked()
        {
            // Attachments are tested first; message texts are checked only if every attachment is
            // checked.
            if (!IsAllAttachmentsChecked())
            {
                return false;
            }

            return outlookMessageTextItemsList.All(a => a.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Collects, in list order, what each top-level item reports from GetItemsToSave; an empty
        /// list gives an empty result.
        /// </summary>
        public List<IDocument> GetDocumentsToSave()
        {
            var documents = new List<IDocument>();

            var filteredItems = OutlookItemsList.Where(item => !item.IsAttachment);
            foreach (var item in filteredItems)
            {
                documents.AddRange(item.GetItemsToSave());
            }

            return documents;
        }
    }
}
