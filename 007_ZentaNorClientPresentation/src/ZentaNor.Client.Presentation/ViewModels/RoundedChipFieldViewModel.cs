using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Mail;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// This view model is for dynamic email chips control
    /// </summary>
    public class RoundedChipFieldViewModel : ViewModelReactiveObject
    {
        private bool isInEditMode;
        private EmailSource newRecipient;
        private bool isWatermarkVisible;
        private string watermarkText;
        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// Create Instance of the <see cref="RoundedChipFieldViewModel"/>
        /// </summary>
        /// <param name="exceptionLogger">Logs exceptions</param>
        public RoundedChipFieldViewModel(IExceptionLogger exceptionLogger)
        {
            this.exceptionLogger = exceptionLogger;
        }

        /// <summary>
        /// Initialize view model properties
        /// </summary>
        public void Initialize()
        {
            // Initialize must run before the view uses the commands or collections; they stay null
            // until then.
            ApplyValueCommand = ReactiveCommand.Create();
            ApplyValueCommand.SubscribeUISafe(x =>
            {
                AddNewRecipient();
            },
            exceptionLogger)
            .DisposeWith(this);

            GoToEditModeCommand = ReactiveCommand.Create();
            GoToEditModeCommand.SubscribeUISafe(
                _ => { IsInEditMode = true; },
                this.exceptionLogger)
                .DisposeWith(this);

            ClearNewItemCommand = ReactiveCommand.Create();
            ClearNewItemCommand.SubscribeUISafe(
                _ => { NewRecipient.Email = string.Empty; },
                this.exceptionLogger)
                .DisposeWith(this);

            LeaveEditModeCommand = ReactiveCommand.Create();
            LeaveEditModeCommand.SubscribeUISafe(
                _ =>
                {
                    // Leaving edit mode commits any text still typed as a chip before the field
                    // closes.
                    if (!string.IsNullOrEmpty(NewRecipient.Email))
                        AddNewRecipient();
                    NewRecipient.IsInEditMode = false;
                    IsInEditMode = false;
                },
                this.exceptionLogger)
                .DisposeWith(this);

            RemoveFilterItemCommand = ReactiveCommand.Create();
            RemoveFilterItemCommand.Select(item => item as EmailSource)
                                   .SubscribeUISafe(emailItem =>
                                   {
                                       // The parameter is cast with 'as', so anything that is not
                                       // an EmailSource becomes null and Remove finds nothing to
                                       // remove.
                                       Recipients.Remove(emailItem);
                                   }, this.exceptionLogger)
                                   .DisposeWith(this);

            NewRecipient = new EmailSource();
            // The collection starts with only NewRecipient, the chip being typed. AddNewRecipient
            // inserts finished chips before the last item, so the typing chip stays at the end.
            Recipients = new ObservableCollection<EmailSource>
            {
                NewRecipient
            };

            // Recipients is assigned above because WhenAnyValue emits the current value at once,
            // and InvalidateWatermarkVisibility reads Recipients.Count.
            this.WhenAnyValue(viewModel => viewModel.IsInEditMode)
                .SubscribeUISafe(_ => { this.InvalidateWatermarkVisibility(); }, this.exceptionLogger)
                .DisposeWith(this);

            Recipients.CollectionChanged += this.Recipients_CollectionChanged;
        }

        private void Recipients_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.InvalidateWatermarkVisibility();
        }

        private void InvalidateWatermarkVisibility()
        {
            // A count of 1 means only the typing chip is present, so the watermark shows only when
            // nothing has been added and the field is not in edit mode.
            this.IsWatermarkVisible = !this.IsInEditMode && this.Recipients.Count <= 1;
        }

        private void RemoveSelectedFilters()
        {
            var filterItem = Recipients.LastOrDefault();
            while (filterItem != null)
            {
                Recipients.Remove(filterItem);
                filterItem = Recipients.LastOrDefault();
            }
        }

        private void AddNewRecipient()
        {
            // Empty text adds nothing and leaves the typing chip as it is.
            if (!string.IsNullOrEmpty(NewRecipient.Email))
            {
                // The new chip copies the text so that NewRecipient can be cleared and reused for
                // the next entry.
                var recipeint = new EmailSource
                {
                    Email = NewRecipient.Email
                };
                try
                {
                    // do not remove this check. It checks that email is valid and throws 
                    // exception in case it is not
                    var email = new MailAddress(recipeint.Email);
                }
                catch (FormatException)
                {
                    // A malformed address is still added as a chip; it is only flagged as not
                    // validated.
                    recipeint.Validated = false;
                }
                recipeint.IsInEditMode = false; // because these chips are already inserted into our text box and we can't edit them
                // The new chip goes before the last item. For example, with [a, b, typing], Count
                // - 1 = 2 and the result is [a, b, new, typing].
                Recipients.Insert(Recipients.Count - 1, recipeint);
                NewRecipient.Email = string.Empty;
            }
        }

        public override void Dispose()
        {
            // Detaches the handler attached in Initialize so the collection no longer refers to
            // this view model.
            Recipients.CollectionChanged -= this.Recipients_CollectionChanged;
            base.Dispose();
        }

        #region properties
        /// <summary>
        /// Backing storage for <see cref="WatermarkText"/>
        /// </summary>
        public string WatermarkText
        {
            get { return watermarkText; }
            set { this.RaiseAndSetIfChanged(ref watermarkText, value); }
        }

        /// <summary>
        /// Backing storage for <see cref="IsWatermarkVisible"/>
        /// </summary>
        public bool IsWatermarkVisible
        {
            get { return isWatermarkVisible; }
            set { this.RaiseAndSetIfChanged(ref isWatermarkVisible, value); }
        }

        /// <summary>
        /// Backing storage for <see cref="IsInEditMode"/>
        /// </summary>
        public bool IsInEditMode
        {
            get { return isInEditMode; }
            set { this.RaiseAndSetIfChanged(ref isInEditMode, value); }
        }

        /// <summary>
        /// Backing storage for <see cref="NewRecipient"/>
        /// </summary>
        public EmailSource NewRecipient
        {
            get { return newRecipient; }
            set { this.RaiseAndSetIfChanged(ref newRecipient, value); }
        }

        /// <summary>
        /// Backing storage for <see cref="Recipients"/>
        /// </summary>
        public ObservableCollection<EmailSource> Recipients { get; set; }

        /// <summary>
        /// Command for applying typed value
        /// </summary>
        public IReactiveCommand<object> ApplyValueCommand { get; set; }
        /// <summary>
        /// Command for switching view model in edit mode
        /// </summary>
        public IReactiveCommand<object> GoToEditModeCommand { get; set; }
        /// <summary>
        /// Command for clearing typed value
        /// </summary>
        public IReactiveCommand<object> ClearNewItemCommand { get; set; }
        /// <summary>
        /// Command for cancelling edit
        /// </summary>
        public IReactiveCommand<object> LeaveEditModeCommand { get; set; }
        /// <summary>
        /// Command for removing filter
        /// </summary>
        public IReactiveCommand<object> RemoveFilterItemCommand { get; set; }
        #endregion properties
    }

    /// <summary>
    /// Email chips item
    /// </summary>
    public class EmailSource : ReactiveObject
    {
        private string email;

        /// <summary>
        /// Create Instance of the <see cref="EmailSource"/>
        /// </summary>
        public EmailSource()
        {
            // New chips start valid and editable; AddNewRecipient turns these off as needed.
            Validated = true;
            IsInEditMode = true;
        }

        /// <summary>
        /// Email name to display in chips
        /// </summary>
        public string Email
        {
            get { return email; }
            set { this.RaiseAndSetIfChanged(ref email, value); }
        }

        /// <summary>
        /// Is true if chips is validated, otherwise false
        /// </summary>
        public bool Validated { get; set; }

        /// <summary>
        /// Is true if user chose edit mode, otherwise false
        /// </summary>
        public bool IsInEditMode { get; set; }
    }
}
