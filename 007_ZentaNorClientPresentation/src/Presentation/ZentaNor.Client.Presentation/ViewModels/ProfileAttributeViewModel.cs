/*
 * Wraps one ProfileAttribute model for editing. It keeps the typed text, description, lookup
 * items, tooltips and enabled and visible state in step with user input and with linked
 * attributes. The constructor fills the values, but Initialize must run before any command is
 * used, because it sets the search options and then creates the commands and reactive pipelines.
 * Most value changes go through SetValueCommand. It takes a PretendedAttributeValueToSet, resolves
 * lookup items on asyncSchedulerInstance when needed, and applies the result on the UI thread.
 * ParentViewModel filters this attribute's lookups and can be filled from them, and
 * DefaultValueSourceViewModel pushes a default value whenever it becomes applied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V1;
using ReactiveUI;
using Xceed.Wpf.Toolkit;
using RxApp = ReactiveUI.RxApp;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    ///     Represents a single profile attribute.
    /// </summary>
    public class ProfileAttributeViewModel : ValidatedViewModelBase<ProfileAttribute>
    {
        #region Private constants

        /// <summary>
        /// Image for the clear button, loaded once through the static clearImage.
        /// </summary>
        private const string DELETE_BUTTON_IMAGE = @"pack://application:,,,/ZentaNor;component/Images/16x16/close_folder.png";

        /// <summary>
        /// Automation id built from the definition's Id and Name, for example "ProfileAttribute
        /// Id:5; Name:Client".
        /// </summary>
        private const string PROFILE_ATTRIBUTE_AUTOMATION_ID_FORMAT = "ProfileAttribute Id:{0}; Name:{1}";

        /// <summary>
        /// Automation name built from a drop-down item's key and description, for example "K1 -
        /// First".
        /// </summary>
        private const string AUTOMATION_NAME_FORMAT = "{0} - {1}";

        /// <summary>
        /// Milliseconds that typing must pause before a drop-down search runs.
        /// </summary>
        private const int LOOKUP_VALUES_THROTTLE_TIME = 300;

        #endregion

        // The Default AutoComplete Dropdown has 10 rows
        private const int MAX_LOOKUPS_COUNT_FOR_DROPDOWN = 10;
        /// <summary>
        /// Used to resolve a new lookup dialog view model each time a dialog is opened.
        /// </summary>
        private readonly IInjectionContainer container;
        private readonly IDialogFactory dialogFactory;
        /// <summary>
        /// Runs all lookup queries and cancels running type-ahead operations by their operation id.
        /// </summary>
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Background scheduler for lookup calls, so the UI thread does not block. Results come
        /// back through SubscribeUISafe.
        /// </summary>
        private readonly IScheduler asyncSchedulerInstance;

        private string attributeDescription;
        private string attributeValue;
        private bool isDropDownOpened;
        private bool isInEditMode;
        private bool isApplied;
        private bool isLoading;
        /// <summary>
        /// Attribute one level up whose value filters this attribute's lookups, and which this
        /// attribute can fill from its chosen lookup.
        /// </summary>
        private ProfileAttributeViewModel parentViewModel;
        /// <summary>
        /// Null while the drop-down is closed. Setting it re-wires the per-item subscriptions in
        /// InitializeLookupSubscriptions.
        /// </summary>
        private List<ProfileAttributeDropDownItemViewModel> dropDownItems;

        /// <summary>
        /// True while a lookup dialog is open, so that late search results do not reopen the
        /// drop-down behind it.
        /// </summary>
        private bool doNotShowDropDown;

        #region Defaulting
        /// <summary>
        /// Attribute whose applied single lookup supplies a Defaulting value for this attribute.
        /// </summary>
        private ProfileAttributeViewModel defaultValueSourceViewModel;
        #endregion

        /// <summary>
        /// One placeholder item with a null model, shown when a search finds nothing. The same
        /// instance is reused every time.
        /// </summary>
        private readonly List<ProfileAttributeDropDownItemViewModel> emptyList = new List<ProfileAttributeDropDownItemViewModel> { new ProfileAttributeDropDownItemViewModel(null, false) };

        private bool showEmptyValueInEditView;
        private bool isValueEmpty;
        private bool isEnabled;
        /// <summary>
        /// Set together with IsEnabled by DisableProfileAttribute and cleared by
        /// EnableProfileAttribute.
        /// </summary>
        private bool isDisabeledAsWorkspaceBasedAttribute;
        /// <summary>
        /// Set once, in InitializeSubscriptions, for dependent-profile attributes. CanBeCleared
        /// reads it.
        /// </summary>
        private bool isDisabeledAsDetermined;
        private string valueToolTip;
        private string lookupDescriptionToolTip;
        private string disabledTooltip;
        private bool hasMultiValues;
        private string automationNameProfileAttribute;

        private bool isVisible;
        /// <summary>
        /// Value the attribute started with. It is the baseline for IsInitialValueChangedByUser and
        /// IsSpecified, and RestoreInitialValue returns to it.
        /// </summary>
        private string initialProfileAttributeValue;
        /// <summary>
        /// Created on first access and shared by every instance. Freeze makes the bitmap read-only,
        /// so any thread can use it.
        /// </summary>
        private static readonly Lazy<BitmapImage> clearImage = new(() => {
            var image = new BitmapImage(new Uri(DELETE_BUTTON_IMAGE));

            image.Freeze();

            return image;
        });


        /// <summary>
        /// Fills values and tooltips only. No commands or subscriptions exist until Initialize
        /// runs.
        /// </summary>
        public ProfileAttributeViewModel(
            ProfileAttribute attribute,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IInjectionContainer container,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            DateRangeViewModel dateRangeViewModel,
            IScheduler asyncSchedulerInstance
            )
        {
            this.asyncSchedulerInstance = asyncSchedulerInstance;

            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.container = container;
            this.dialogFactory = dialogFactory;
            this.exceptionLogger = exceptionLogger;
            Model = attribute;
            // The initial value is stored before AttributeValue is assigned. The AttributeValue
            // setter also writes Model.Value, so a null model value becomes an empty string there.
            SetInitialValue(Model.Value);
            AttributeValue = Model.Value ?? string.Empty;
            // The attribute counts as specified only when it arrived with a non-empty value.
            Model.IsSpecified = !string.IsNullOrEmpty(initialProfileAttributeValue);
            AttributeDescription = Model.GetDescription();

            DateRangeViewModel = dateRangeViewModel;

            // Null LookupValues makes the comparison false, so more than one lookup is needed for
            // true.
            HasMultiValues = attribute.LookupValues?.Count() > 1;
            BuildAttributeToolTips(attribute.LookupValues);
            // A null Definition leaves the attribute hidden here, because null does not equal
            // false.
            IsVisible = attribute.Definition?.IsDynamic == false;
            // The date range view model is owned by this instance and is disposed with it.
            dateRangeViewModel.DisposeWith(this);
        }

        /// <summary>
        /// Stores the search options first, because the lookup helpers and the subscriptions read
        /// them. It then re-applies the model exactly as the constructor does and wires all
        /// pipelines.
        /// </summary>
        public virtual void Initialize(
            ProfileAttribute attribute,
            bool shouldConverToExactSearchValue,
            bool useBeginWith,
            bool allowMultipleValues,
            bool includeClosedItems)
        {
            ShouldConverToExactSearchValue = shouldConverToExactSearchValue;
            UseBeginWith = useBeginWith;
            AllowMultipleValues = allowMultipleValues;
            IncludeClosedItems = includeClosedItems;

            Model = attribute;
            // Closed lookup items fail validation only when closed items are excluded from the
            // search.
            Model.ValidateByClosedRule = !includeClosedItems;
            SetInitialValue(Model.Value);
            AttributeValue = Model.Value ?? string.Empty;
            Model.IsSpecified = !string.IsNullOrEmpty(initialProfileAttributeValue);
            AttributeDescription = Model.GetDescription();
            HasMultiValues = attribute.LookupValues?.Count() > 1;
            BuildAttributeToolTips(attribute.LookupValues);
            // cheking here because IsDynamic new flag
            IsVisible = !attribute.Definition.IsDynamic;
            /*
              Attributes that are invisible by default but can be made visible by the user through the Attrbutes tab should stay always ON
            */
            IsActive = IsVisible || attribute.Definition.RetainDynamicValue;
            // Only visible attributes are checked by the required rule.
            Model.ValidateDynamicByRequiredRule = IsVisible;

            // A lookup attribute that arrives with a value is treated as already applied, so it
            // does not start in the unresolved state.
            if (UseLookup &&
                !string.IsNullOrWhiteSpace(Model.Value))
            {
                IsApplied = true;
            }

            InitializeSubscriptions();
        }

        /// <summary>
        /// Creates the commands and then chains the pipelines onto them. The order matters, because
        /// the defaulting and lookup subscriptions invoke SetValueCommand.
        /// </summary>
        private void InitializeSubscriptions()
        {
            SetValueCommand = ReactiveCommand.Create();
            // Scheduler.Immediate makes this command run synchronously when executed, so its
            // pipeline finishes before the caller continues.
            FindAndApplyAttributeValueCommand = ReactiveCommand.Create(null, Scheduler.Immediate);
            SearchAndUpdateDropDown = ReactiveCommand.Create();
            SelectPreviousElementInDropDown = ReactiveCommand.Create();
            SelectNextElementInDropDownOrOpenDropDown = ReactiveCommand.Create();

            // Pipeline of SetValueCommand. First it clears the applied and edit flags and shows
            // loading. Then it picks a source of lookup items. Switch drops any earlier unfinished
            // resolution. Finally it applies the result on the UI thread.
            SetValueCommand
                .Do(
                    lookupItemToSet =>
                    {
                        IsApplied = false;

                        IsInEditMode = false;

                        IsLoading = true;
                    })
                .Select(
                    lookupItemToSet =>
                    {
                        // The command parameter must be a PretendedAttributeValueToSet, or the
                        // cast throws.
                        var passedLookupItem = (PretendedAttributeValueToSet)lookupItemToSet;

                        // A non-empty LookupModels list passes straight through. An empty list
                        // gives false and falls through to a lookup search. A null list passes
                        // through only when the value is blank, the attribute has no lookup, or
                        // the request is cancelled.
                        if (passedLookupItem.LookupModels?.Any()
                            ?? (string.IsNullOrWhiteSpace(passedLookupItem.PretendedValue)
                                || !UseLookup
                                || passedLookupItem.CancellationToken.IsCancellationRequested))
                        {
                            return Observable.Return(passedLookupItem);
                        }

                        // Partial search for a single typed value. It queries matching lookups and
                        // keeps one only when the match is unambiguous.
                        if (passedLookupItem.PartialSearch
                            && !HasMultipleValues(passedLookupItem.PretendedValue))
                        {

                            return Observable.Start(
                                    () =>
                                    {
                                        // When multiple values are allowed, brackets are trimmed
                                        // from the typed text before it is sent to GetLookups.
                                        var lookups = GetLookups((AllowMultipleValues && Model.Definition.AllowMultipleValues)
                                                                    ? passedLookupItem.PretendedValue.TrimBrackets()
                                                                    : passedLookupItem.PretendedValue,
                                                                 false);

                                        // Exact key matches are preferred, ignoring case. For
                                        // example, typing "abc" with results "ABC" and "ABCD"
                                        // picks "ABC". If only "ABCD" comes back and the attribute
                                        // is enabled, that single result is taken instead. In any
                                        // other case LookupModels stays null.
                                        var results = lookups?.NullCheck(items => items.Where(i => string.Equals(i.Key, passedLookupItem.PretendedValue, StringComparison.OrdinalIgnoreCase)).ToList());
                                    
                                        if (results?.NullCheck(items => items.Count == 1, false) == true)
                                        {
                                            passedLookupItem.LookupModels = results;
                                        }
                                        else if (lookups?.NullCheck(items => items.Count == 1, false) == true && IsEnabled)
                                        {
                                            passedLookupItem.LookupModels = lookups;
                                        }
                                        return passedLookupItem;
                                    },
                                    asyncSchedulerInstance);
                        }

                        // Full resolution through GetLookupItem, which needs every value part to
                        // resolve.
                        return Observable.Start(() => GetLookupItem(passedLookupItem), asyncSchedulerInstance);

                    }).Switch()
                .SubscribeUISafe(
                    valueToSet =>
                    {
                        // A cancelled request only ends editing and loading. The value is left as
                        // it is.
                        if (valueToSet.CancellationToken.IsCancellationRequested)
                        {
                            IsInEditMode = false;
                            IsLoading = false;

                            return;
                        }

                        IsInEditMode = false;

                        if (valueToSet.LookupModels != null)
                        {
                            // The resolved lookup list is stored on the model first, and
                            // Model.Value is then rebuilt from the model.
                            SetLookupValues(valueToSet.LookupModels);

                            Model.Value = Model.GetValueString();

                            // If the text would not change, the AttributeValue setter raises no
                            // notification. ForceValidation raises it instead, so validation still
                            // runs.
                            if (AttributeValue == Model.Value)
                            {
                                ForceValidation();
                            }

                            // In exact-search mode the text shows the search form of the value;
                            // otherwise it shows the plain value string.
                            AttributeValue = ShouldConverToExactSearchValue ? Model.GetSearchValueString() : Model.GetValueString();

                            AttributeDescription = Model.GetDescription();

                            HasMultiValues = valueToSet.LookupModels?.Count() > 1;
                            BuildAttributeToolTips(valueToSet.LookupModels);

                            // Fills the parent from the child. The parent gets the first lookup's
                            // Parent as its value, or null when the list is empty, and is resolved
                            // through its own SetValueCommand.
                            if (ParentViewModel?.CanBeInitializedByChildAttribute ?? false)
                            {
                                var pretendedValueToSet = new PretendedAttributeValueToSet
                                {
                                    PretendedValue = valueToSet.LookupModels.Any() ? valueToSet.LookupModels.First()?.Parent : null
                                };

                                ParentViewModel.IsLoading = true;

                                ParentViewModel.SetValueCommand.Execute(pretendedValueToSet);
                            }

                            // IsApplied is set last, so children and defaulting targets that react
                            // to it read the final value and description.
                            IsApplied = true;
                        }
                        else if (valueToSet.OpenLookupIfDoesNotExist)
                        {
                            // The value did not resolve and the caller asked for a dialog. The
                            // dialog is modal, so IsLoading is cleared only after it closes.
                            OpenLookupDialog();

                        }
                        else
                        {
                            // Keeps the text as entered without lookup items. When the caller
                            // asked for validation and the value is invalid, the errors are shown
                            // and edit mode is reopened.
                            AttributeValue = valueToSet.PretendedValue ?? string.Empty;

                            if (UseLookup)
                            {
                                SetLookupValues(null);
                            }

                            if (valueToSet.ValidateAfterSet
                                && !IsValid)
                            {
                                ActivateAttributeAndShowError();
                            }
                        }

                        IsLoading = false;
                    }, exceptionLogger)
                .DisposeWith(this);

            // Wired after the SetValueCommand pipeline exists, because the defaulting streams feed
            // that command.
            InitializeDefaultingSubscriptions();

            // Skip(1) ignores the value emitted on subscription. Each later change updates the
            // changed-by-user and specified flags. In edit mode for lookup attributes, a change
            // also marks the value unapplied and clears its lookups. After a 300 ms pause,
            // SearchAndUpdateDropDown runs, so typing "a", "ab", "abc" quickly starts one search,
            // for "abc".
            this.WhenAnyValue(vm => vm.AttributeValue)
                .Skip(1)
                .Do(attr =>
                    {
                        this.RaisePropertyChanged(vm => vm.IsAttributeValueEmpty);
                        // Typing back exactly the initial text counts as unchanged.
                        Model.IsInitialValueChangedByUser = attr != initialProfileAttributeValue;
                        // mark attribute as touched if something was changed
                        Model.IsSpecified = !string.IsNullOrEmpty(initialProfileAttributeValue) || !string.IsNullOrEmpty(attr); ;
                    })
                .Where(_ => IsInEditMode && UseLookup)
                .Do(attr =>
                {
                    if (IsDropDownOpened)
                    {
                        // An open drop-down closes when the text becomes blank or lookup searching
                        // is no longer allowed.
                        IsDropDownOpened = !string.IsNullOrWhiteSpace(RemoveSearchBrackets(attr)) && CheckWhetherLookupDialogCanBeOpened();
                    }

                    IsApplied = false;
                    SetLookupValues(null);
                })
                .Throttle(TimeSpan.FromMilliseconds(LOOKUP_VALUES_THROTTLE_TIME))
                .InvokeCommand(SearchAndUpdateDropDown);

            // Entering edit mode with an invalid value re-raises validation.
            this.WhenAnyValue(vm => vm.IsInEditMode)
                .Where(_ => IsInEditMode && !IsValid)
                .SubscribeUISafe(_ => ForceValidation(), exceptionLogger)
                .DisposeWith(this);

            // In non-exact mode an invalid value cannot stay applied.
            this.WhenAnyValue(vm => vm.IsValid)
                .Where(isValid => !ShouldConverToExactSearchValue && !isValid)
                .SubscribeUISafe(_ => IsApplied = false, exceptionLogger)
                .DisposeWith(this);

            // Uses IsNullOrEmpty, whereas IsAttributeValueEmpty uses IsNullOrWhiteSpace. For "  ",
            // IsValueEmpty is false but IsAttributeValueEmpty is true.
            this.WhenAnyValue(vm => vm.AttributeValue)
                .Select(value => string.IsNullOrEmpty(value))
                .SubscribeUISafe(i => IsValueEmpty = i, exceptionLogger)
                .DisposeWith(this);

            // Losing the applied state clears the description and its tooltip, because they belong
            // to the lookup that was applied.
            this.WhenAnyValue(vm => vm.IsApplied)
            .Where(isApplied => !isApplied)
            .SubscribeUISafe(_ => AttributeDescription = LookupDescriptionToolTip = string.Empty, exceptionLogger)
            .DisposeWith(this);

            // While unapplied, the value tooltip follows the raw text. Applied values get their
            // tooltips from BuildAttributeToolTips.
            this.WhenAnyValue(vm => vm.AttributeValue, vm => vm.IsApplied)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Where(_ => !IsApplied)
                .SubscribeUISafe(_ => ValueToolTip = GetValueToolTip(AttributeValue), exceptionLogger)
                .DisposeWith(this);

            // Visibility decides the required-rule check and, together with RetainDynamicValue,
            // whether the attribute is active.
            this.WhenAnyValue(vm => vm.IsVisible)
                .SubscribeUISafe(value =>
                {
                    Model.ValidateDynamicByRequiredRule = value;
                    IsActive = value || Model.Definition.RetainDynamicValue;
                }, exceptionLogger)
                .DisposeWith(this);

            // At model level the value stays editable while the attribute is enabled, or when the
            // definition is not read-only even if disabled.
            this.WhenAnyValue(vm => vm.IsEnabled)
                .SubscribeUISafe(isEnabled =>
                {
                    Model.IsAttributeValueEditable = isEnabled || !Model.Definition.IsReadOnly;
                }, exceptionLogger)
                .DisposeWith(this);

            // Set after the IsEnabled subscription exists, so the model's editable flag is updated
            // at once.
            IsEnabled = true;

            // Dependent-profile attributes start disabled with the determined tooltip. This must
            // come after IsEnabled is set to true, or it would be overwritten.
            if (Model?.Definition?.DependencyType == NdDependencyType.DependentProfile)
            {
                DisableProfileAttribute(Properties.Resources.DisabledDeterminedByProfileAttributeToolTip, false);
                IsDisabeledAsDetermined = true;
            }

            InitializeLookupSubscriptions();
        }

        /// <summary>
        /// Feeds default values from DefaultValueSourceViewModel into SetValueCommand. The
        /// WhenAnyValue chain emits only once a source view model is assigned.
        /// </summary>
        private void InitializeDefaultingSubscriptions()
        {
            IObservable<PretendedAttributeValueToSet> onDefaultValueSourceApplying;

            // For dependent attributes, every change of the source's applied state produces a
            // value to set, in non-exact mode. When applied, it is the source's Defaulting value;
            // otherwise it is empty, which clears this attribute.
            if (IsDeterminedByOtherAttribute)
            {
                CancellationTokenSource determinedByValueApplyingCancellationToken = null;

                onDefaultValueSourceApplying = this.WhenAnyValue(vm => vm.DefaultValueSourceViewModel.IsApplied)
                    .Where(isDefaultValueSourceApplied => !ShouldConverToExactSearchValue)
                    .Select(isDefaultValueSourceApplied =>
                    {
                        // Cancels the previous pending request, so SetValueCommand discards its
                        // result if a newer change has overtaken it.
                        determinedByValueApplyingCancellationToken?.Cancel();

                        determinedByValueApplyingCancellationToken = new CancellationTokenSource();

                        return new PretendedAttributeValueToSet
                        {
                            PretendedValue = isDefaultValueSourceApplied ? DefaultValueSourceViewModel.Model.SingleLookupValue.Defaulting : string.Empty,
                            ValidateAfterSet = true,
                            CancellationToken = determinedByValueApplyingCancellationToken.Token
                        };

                    });

            }
            else
            {
                // For other attributes, a default is pushed only into an empty, active,
                // non-loading attribute. The source must be applied and its text must equal its
                // single lookup key, which must have a non-empty Defaulting value.
                onDefaultValueSourceApplying = this.WhenAnyValue(vm => vm.DefaultValueSourceViewModel.IsApplied)
                .Where(isDefaultValueSourceApplied =>
                       isDefaultValueSourceApplied
                       && IsActive
                       && !IsLoading
                       && DefaultValueSourceViewModel.AttributeValue != null
                       && DefaultValueSourceViewModel.AttributeValue == DefaultValueSourceViewModel.Model?.SingleLookupValue?.Key
                       && !string.IsNullOrEmpty(DefaultValueSourceViewModel.Model?.SingleLookupValue?.Defaulting)
                       && string.IsNullOrWhiteSpace(AttributeValue)
                      )
                .Select(_ => new PretendedAttributeValueToSet
                {
                    PretendedValue = DefaultValueSourceViewModel.Model.SingleLookupValue.Defaulting,
                    ValidateAfterSet = true
                });
            }

            onDefaultValueSourceApplying
                .InvokeCommand(SetValueCommand)
                .DisposeWith(this);
        }

        /// <summary>
        /// Returns the text to search and the lookup item already chosen, if any. With exactly one
        /// drop-down item, that item is chosen; otherwise it takes the selected one. Without
        /// either, an item whose key matches the text, ignoring case, is used. For example, items
        /// [A, AB] with none selected and text "ab" yield AB.
        /// </summary>
        private Tuple<string, LookupItem> GetDataForSearching()
        {
            // For multi-value attributes, semicolons are trimmed from the text.
            var pretendedValue = AllowMultipleValues && Model.Definition.AllowMultipleValues
                   ? ValueWithoutExactSearchBrackets.TrimSemicolons()
                   : ValueWithoutExactSearchBrackets;

            var lookupItem = DropDownItems.NullCheck(items => items.Count != 1
                                                          ? items.FirstOrDefault(item => item.IsSelected)
                                                          : items.First())?.Model;

            if (lookupItem == null)
            {
                var lookupValues = DropDownItems.NullCheck(items => items.Where(i => string.Equals(i.Model?.Key, pretendedValue, StringComparison.OrdinalIgnoreCase)).ToList());

                if (lookupValues?.NullCheck(items => items.Count == 1, false) == true)
                {
                    lookupItem = lookupValues.First().Model;
                }
            }

            return Tuple.Create(pretendedValue, lookupItem);
        }

        /// <summary>
        /// Lookup pipelines are wired only for lookup attributes. The focus and cancel commands at
        /// the end are created for every attribute.
        /// </summary>
        private void InitializeLookupSubscriptions()
        {
            if (UseLookup)
            {
                // Ends editing and applies the chosen item. Without one, it requests a partial
                // search that opens the lookup dialog when the text is not blank. Nothing runs
                // while the value is already applied.
                FindAndApplyAttributeValueCommand
                    .Select(_ => GetDataForSearching())
                    .Do(_ => IsInEditMode = false)
                    .Select(dataForSearching =>
                    {
                        var resultLookup = dataForSearching.Item2;

                        if (resultLookup == null)
                        {
                            return new PretendedAttributeValueToSet
                            {
                                PretendedValue = dataForSearching.Item1,
                                PartialSearch = true,
                                OpenLookupIfDoesNotExist = !string.IsNullOrWhiteSpace(dataForSearching.Item1)
                            };
                        }

                        return new PretendedAttributeValueToSet
                        {
                            LookupModels = new List<LookupItem> { resultLookup },
                        };
                    })
                    .Where(lookupItemToSet => !IsApplied)
                    .InvokeCommand(SetValueCommand);

                // When the parent's text changes, any stored lookup whose Parent differs from it
                // makes this value unapplied and drops its lookups.
                this.WhenAnyValue(vm => vm.ParentViewModel.AttributeValue)
                    .Select(_ => ParentViewModel)
                    .Do(
                        parent =>
                        {
                            if (Model.LookupValues?.Any(i => i.Parent.NullCheck(matchedParent => matchedParent != parent.AttributeValue, false)) == true)
                            {
                                IsApplied = false;
                                SetLookupValues(null);
                            }
                        })
                    .Subscribe()
                    .DisposeWith(this);

                // Re-resolves this attribute's own text when the parent becomes applied. It also
                // does so, in non-exact mode, when the text of a dependent parent changes to a
                // non-blank value.
                var parentIsApplied = this.WhenAny(vm => vm.ParentViewModel.IsApplied, _ => Unit.Default);
                var parentAttributeValueChanged = this.WhenAny(vm => vm.ParentViewModel.AttributeValue, _ => Unit.Default)
                                                    .Where(_ => !ShouldConverToExactSearchValue && ParentViewModel.IsDeterminedByOtherAttribute && !string.IsNullOrWhiteSpace(ParentViewModel.AttributeValue));

                // Runs only for unresolved, non-empty text that is not already loading, and only
                // while the parent is valid and able to filter children.
                Observable.Merge(parentIsApplied, parentAttributeValueChanged)
                    .Select(_ => ParentViewModel)
                    .Where(parent => !string.IsNullOrEmpty(attributeValue) && !IsApplied && !IsLoading && parent.ValueCanBeUsedToFilterChildItems && parent.IsValid)
                    .Do(parent =>
                    {
                        var pretendedValue = AllowMultipleValues && Model.Definition.AllowMultipleValues
                               ? ValueWithoutExactSearchBrackets.TrimSemicolons()
                               : ValueWithoutExactSearchBrackets;

                        var pretendedValueToSet = new PretendedAttributeValueToSet { PretendedValue = pretendedValue, PartialSearch = true, ValidateAfterSet = true };

                        SetValueCommand.Execute(pretendedValueToSet);
                    })
                    .Subscribe()
                    .DisposeWith(this);

                // Holds the subscriptions of the current drop-down items. Every new list disposes
                // the previous set first, so handlers of old items stop firing.
                var disposables = new CompositeDisposable();

                this.WhenAnyValue(vm => vm.DropDownItems)
                    .Do(_ =>
                    {
                        disposables.Dispose();
                    })
                    .Where(items => items != null)
                    .SubscribeSafe(items =>
                    {
                        disposables = new CompositeDisposable();

                        foreach (var dropDownItemViewModel in items)
                        {
                            // Selecting an item deselects all others, so at most one item is
                            // selected.
                            var selectSubscription = dropDownItemViewModel.SelectCommand
                                .SubscribeUISafe(onNext =>
                                {
                                    (onNext as ProfileAttributeDropDownItemViewModel)?.NullCheck(element =>
                                    {
                                        foreach (var dropDownItem in DropDownItems.Where(di => di.IsSelected))
                                        {
                                            dropDownItem.IsSelected = false;
                                        }

                                        element.IsSelected = true;
                                    });
                                }, exceptionLogger);

                            // Applying an item sends the selected lookup to SetValueCommand, or a
                            // dialog request when nothing real is selected.
                            var searchSubscription = dropDownItemViewModel.ApplyProfileValue
                                .Select(_ => GetSelectedLookupItemFromDropDown())
                                .InvokeCommand(SetValueCommand);

                            disposables.Add(selectSubscription);
                            disposables.Add(searchSubscription);
                        }
                    }, exceptionLogger)
                    .DisposeWith(this);

                // Closing the drop-down drops its items, which also disposes their subscriptions
                // above.
                this.WhenAnyValue(vm => vm.IsDropDownOpened)
                    .Where(opened => !opened)
                    .Do(_ => DropDownItems = null)
                    .Subscribe()
                    .DisposeWith(this);

                // Clearing keeps the field in edit mode so the user can type again.
                ClearLookupValueCommand = ReactiveCommand.Create()
                    .OnExecuteCompleted(
                            _ =>
                            {
                                ClearProfileData();

                                IsInEditMode = true;
                            })
                    .DisposeWith(this);

                // Re-evaluates whether the lookup dialog may open whenever the parent, the
                // parent's state or text, or this text changes. The check runs on the main thread.
                var openLookupDialogCommandExecutionCondition = Observable.Merge(
                                                                                this.WhenAny(vm => vm.ParentViewModel.IsApplied, _ => Unit.Default),
                                                                                this.WhenAny(vm => vm.AttributeValue, _ => Unit.Default),
                                                                                this.WhenAny(vm => vm.ParentViewModel, _ => Unit.Default),
                                                                                this.WhenAny(vm => vm.ParentViewModel.AttributeValue, _ => Unit.Default))
                            .ObserveOn(RxApp.MainThreadScheduler)
                            .Select(_ => CheckWhetherLookupDialogCanBeOpened());

                OpenLookupDialogCommand = ReactiveCommand.Create(openLookupDialogCommandExecutionCondition);

                OpenLookupDialogCommand.SubscribeSafe(_ => OpenLookupDialog(), exceptionLogger)
                    .DisposeWith(this);

                // Type-ahead search. Switch disposes the previous search when a new one starts,
                // and through GetLookupsWithCancel that cancels the previous server operation.
                // Blank text, or text that may not be searched, emits nothing. A multi-value text
                // with more than one part emits null, which shows the placeholder.
                SearchAndUpdateDropDown.Select(_ => ValueWithoutExactSearchBrackets)
                    .Select(
                        attr =>
                        {
                            if (string.IsNullOrWhiteSpace(attr) || !CheckWhetherLookupDialogCanBeOpened())
                            {
                                return Observable.Empty<List<LookupItem>>();
                            }

                            var attributeValue = GetValueForPartialSearch(attr);
                            return string.IsNullOrWhiteSpace(attributeValue) ? Observable.Return<List<LookupItem>>(null) : GetLookupsWithCancel(attributeValue);
                        })
                    .Switch()
                    .SubscribeUISafe(
                        lookupValues =>
                        {
                            // Items are created with the parent's applied state inverted. That is
                            // false when there is no parent.
                            var isParrentApplied = ParentViewModel.NullCheck(p => p.IsApplied);

                            var dropDownItemViewModels = lookupValues.NullCheck(values => values.Select(item => new ProfileAttributeDropDownItemViewModel(item, !isParrentApplied)).ToList());

                            // Results are shown only while still editing, searching is allowed,
                            // and no dialog is open. An empty or null result shows the placeholder
                            // list.
                            if (IsInEditMode && CheckWhetherLookupDialogCanBeOpened() && !doNotShowDropDown)
                            {
                                DropDownItems = (lookupValues != null && dropDownItemViewModels.Any()) ? dropDownItemViewModels : GetEmptyList();
                                IsDropDownOpened = true;
                            }
                        },
                        exceptionLogger)
                    .DisposeWith(this);

                // The Down key moves the selection while the drop-down is open; otherwise it
                // starts a search that opens it.
                SelectNextElementInDropDownOrOpenDropDown
                    .Do(_ =>
                    {
                        if (IsDropDownOpened)
                        {
                            ChangeSelectionOnDropDown(DropdownDirection.Down);
                        }
                    })
                    .Where(_ => !IsDropDownOpened)
                    .InvokeCommand(SearchAndUpdateDropDown);

                SelectPreviousElementInDropDown.Subscribe(_ =>
                {
                    ChangeSelectionOnDropDown(DropdownDirection.Up);
                }).DisposeWith(this);
            }

            // Immediate scheduling flips IsInEditMode synchronously with the focus change.
            EditGotFocusCommand = ReactiveCommand.Create(null, Scheduler.Immediate)
                .OnExecuteCompleted(_ => IsInEditMode = true);

            EditLostFocusCommand = ReactiveCommand.Create(null, Scheduler.Immediate)
                .OnExecuteCompleted(
                    _ =>
                    {
                        IsInEditMode = false;
                        IsDropDownOpened = false;
                    });

            CancelInputCommand = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => IsDropDownOpened = false);
        }

        /// <summary>
        /// Multi-value text is searched only when it holds exactly one value. "a;" splits to one
        /// part and returns "a;" unchanged, while "a;b;" gives two parts and returns null.
        /// </summary>
        private string GetValueForPartialSearch(string attributeValue)
        {
            if (!AllowMultipleValues || !Model.Definition.AllowMultipleValues)
            {
                return attributeValue;
            }

            var itemss = attributeValue.TrimEnd(';').DivideToValues(false);
            if (itemss.Count != 1)
            {
                return null;
            }

            return attributeValue;
        }

        /// <summary>
        /// Shows the errors and returns the user to edit mode.
        /// </summary>
        private void ActivateAttributeAndShowError()
        {
            DisplayErrors = true;
            IsInEditMode = true;
        }

        /// <summary>
        /// With several values, both tooltips show the same list. Otherwise they show the
        /// description and the value separately.
        /// </summary>
        private void BuildAttributeToolTips(List<LookupItem> lookupModels)
        {
            if (HasMultiValues)
            {
                ValueToolTip = LookupDescriptionToolTip = GetMultiValueAttributeToolTip(lookupModels);
            }
            else
            {
                LookupDescriptionToolTip = GetValueToolTip(AttributeDescription);
                ValueToolTip = GetValueToolTip(AttributeValue);
            }
        }

        /// <summary>
        /// Read-only values get a read-only mark. For example, "abc" becomes "abc [mark]", and a
        /// multi-line value puts the mark on a new line. For date attributes the text shown is the
        /// short date parsed from AttributeValue, whatever value was passed in. Blank input returns
        /// the read-only tooltip or an empty string.
        /// </summary>
        private string GetValueToolTip(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return IsReadOnly
                    ? (Model.Definition.Type == NdAttributeType.Date
                        ? DateAttributeValue.ToShortDateString() : value) + " " +
                      (value
                         .Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                         .Count() > 1
                         ? Environment.NewLine
                         : string.Empty) +
                      "[" + Properties.Resources.ReadOnlyAttributeMark + "]"
                    : value;
            }

            return IsReadOnly ? Properties.Resources.ReadOnlyMarkTooltip : string.Empty;
        }

        /// <summary>
        /// Produces a caption line, then one line per item, for example "K1 - D1;" followed by
        /// "K2". The last item has no semicolon. An item with a blank description shows only its
        /// key.
        /// </summary>
        private string GetMultiValueAttributeToolTip(List<LookupItem> lookupModels)
        {
            if (lookupModels == null || !lookupModels.Any())
                return string.Empty;

            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine(Common.Contracts.Properties.Resources.MultipleValuesCaption + ":");

            foreach (var item in lookupModels)
            {
                stringBuilder.Append(item.Key ?? "");

                if (!string.IsNullOrWhiteSpace(item.Description))
                {
                    stringBuilder.Append(" - " + item.Description);
                }

                if (item != lookupModels.Last())
                    stringBuilder.AppendLine(";");
            }

            if (IsReadOnly)
            {
                stringBuilder.Append(Environment.NewLine); stringBuilder.Append("[" + Properties.Resources.ReadOnlyAttributeMark + "]");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// A missing selection, or the placeholder's null model, turns into a request to open the
        /// lookup dialog.
        /// </summary>
        private PretendedAttributeValueToSet GetSelectedLookupItemFromDropDown()
        {
            var selectedLookupItemInDropDown = DropDownItems.FirstOrDefault(di => di.IsSelected);

            if (selectedLookupItemInDropDown is null
                || selectedLookupItemInDropDown.Model is null)
            {
                return new PretendedAttributeValueToSet { OpenLookupIfDoesNotExist = true };
            }

            // Model is not null here, because of the previous check of selectedLookupItemInDropDown.Model.
            return new PretendedAttributeValueToSet { LookupModels = new List<LookupItem> { selectedLookupItemInDropDown.Model }, PretendedValue = selectedLookupItemInDropDown.Model.Key };
        }

        /// <summary>
        /// Without a parent, any lookup attribute may search. With a parent that cannot filter, the
        /// trimmed text needs at least two characters: "a" is refused, "ab" is allowed.
        /// </summary>
        public bool CheckWhetherLookupDialogCanBeOpened()
        {
            if (!UseLookup)
            {
                return false;
            }

            if (ParentViewModel is null)
            {
                return true;
            }

            return ParentViewModel.ValueCanBeUsedToFilterChildItems ||
                AttributeValue.NullCheck(v => v.Trim().Count() > 1);
        }

        /// <summary>
        /// Resets the shared placeholder's selection, which a previous navigation may have left
        /// set.
        /// </summary>
        private List<ProfileAttributeDropDownItemViewModel> GetEmptyList()
        {
            emptyList.First().IsSelected = false;

            return emptyList;
        }

        /// <summary>
        /// Runs a type-ahead query under a fresh operation id. Disposing the subscription before
        /// the query completes asks the adapter to cancel that operation, and any error from
        /// cancelling is logged.
        /// </summary>
        private IObservable<List<LookupItem>> GetLookupsWithCancel(string value)
        {
            return Observable.Create<List<LookupItem>>(observer =>
            {
                var isCompleted = false;

                var operationId = Guid.NewGuid().ToString();

                var disposable = Observable
                    .Start(() => GetLookups(value, isTypeAheadRequest: true, operationId), asyncSchedulerInstance)
                    .Do(_ => { }, () => isCompleted = true)
                    .Subscribe(observer);

                return Disposable.Create(() =>
                    {
                        disposable?.Dispose();

                        if (!isCompleted)
                        {
                            try
                            {
                                ndFileExplorerAdapter.CancelOperation(operationId);
                            }
                            catch (Exception e)
                            {
                                exceptionLogger.Log(e);
                            }
                        }
                    });
            });
        }

        /// <summary>
        /// Queries at most 10 lookups matching the value, filtered by the parent when it can filter
        /// children. Errors are logged, and null is returned for them or for an empty result, so
        /// callers must handle null.
        /// </summary>
        private List<LookupItem> GetLookups(string value, bool isTypeAheadRequest, string operationId = null)
        {
            try
            {
                var parrent = ParentViewModel;

                var filter = new NdFilterViewModel
                {
                    UseBeginWith = UseBeginWith,
                    TextToFind = value,
                    UseSortByKey = true
                };

                // The parent filter is the dependent parent's text, or else its single lookup key,
                // or else its model value. An empty string means no parent filter.
                var result = ndFileExplorerAdapter.GetLookups(Model.RepositoryId, Model.Id, parrent?.ValueCanBeUsedToFilterChildItems == true ? parrent.IsDeterminedByOtherAttribute ? parrent.AttributeValue : parrent.Model.SingleLookupValue?.Key ?? parrent.Model.Value : string.Empty,
                                isTypeAheadRequest ? filter.GetTypeAheadSearchStrings(Model.Definition.AllowMultipleValues, ShouldConverToExactSearchValue) : filter.GenerateSearchString(Model.Definition.AllowMultipleValues, ShouldConverToExactSearchValue),
                                filter.OrderByType,
                                MAX_LOOKUPS_COUNT_FOR_DROPDOWN,
                                IncludeClosedItems,
                                operationId);

                if (result.HasResult)
                {
                    return result.Result;
                }
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
            }

            return null;
        }

        /// <summary>
        /// Resolves every value part separately. A part with no result, a null key, or a closed
        /// item when closed items are excluded makes the whole result null. For example, "a;b" with
        /// unknown "b" gives null.
        /// </summary>
        private List<LookupItem> GetLookupData(string parentToSearch, string pretendedValue, string repositoryId, int attributeId)
        {
            var lookupItems = new List<LookupItem>();

            var parts = (AllowMultipleValues && Model.Definition.AllowMultipleValues) ?
                            pretendedValue.DivideToValues(true) :
                            new List<string> { pretendedValue };

            foreach (var part in parts)
            {
                var result = ndFileExplorerAdapter.GetLookupItem(repositoryId, attributeId, parentToSearch, part);

                if (result.HasResult
                    && result.Result.Key != null && (!result.Result.IsClosed || IncludeClosedItems))
                {
                    lookupItems.Add(result.Result);
                }
                else
                {
                    return null;
                }
            }

            return lookupItems;
        }

        /// <summary>
        /// True only when both this view model and the definition allow multiple values and the
        /// text splits into more than one value.
        /// </summary>
        private bool HasMultipleValues(string strringValue) => AllowMultipleValues && Model.Definition.AllowMultipleValues && strringValue.DivideToValues(false).Count > 1;

        /// <summary>
        /// Uses an explicit parent value if given, else the parent's text. It returns the same
        /// request, with LookupModels filled only when every part resolved; errors are logged.
        /// </summary>
        private PretendedAttributeValueToSet GetLookupItem(PretendedAttributeValueToSet value)
        {
            try
            {
                string parent = value.ParentForPretendedValue ?? ParentViewModel?.AttributeValue;

                var lookupModels = GetLookupData(parent, value.PretendedValue, Model.RepositoryId, Model.Id);

                if (lookupModels != null)
                {
                    value.LookupModels = lookupModels;
                    return value;
                }

                return value;
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
                return value;
            }
        }

        /// <summary>
        /// Up with nothing selected picks the last item, and Down picks the first. Moving past
        /// either end deselects the current item and leaves nothing selected; for example, Down
        /// from the third of three items. Exceptions are logged instead of thrown.
        /// </summary>
        private void ChangeSelectionOnDropDown(DropdownDirection dropdownDirection)
        {
            try
            {
                var currentSelected = DropDownItems.FirstOrDefault(item => item.IsSelected);
                var currentIndex = DropDownItems.IndexOf(currentSelected);

                int newPosition;

                switch (dropdownDirection)
                {
                    case DropdownDirection.Up:
                        if (currentSelected == null)
                        {
                            DropDownItems.Last().IsSelected = true;
                            UpdateAutomationName(DropDownItems.Last().Model.Key, DropDownItems.Last().Model.Description);
                        }
                        else
                        {
                            newPosition = currentIndex - 1;
                            DropDownItems[currentIndex].IsSelected = false;

                            if (newPosition >= 0)
                            {
                                DropDownItems[newPosition].IsSelected = true;
                                UpdateAutomationName(DropDownItems[newPosition].Model.Key, DropDownItems[newPosition].Model.Description);
                            }

                        }
                        break;

                    case DropdownDirection.Down:
                        if (currentSelected == null)
                        {
                            DropDownItems.First().IsSelected = true;
                            UpdateAutomationName(DropDownItems.First().Model.Key, DropDownItems.First().Model.Description);
                        }
                        else
                        {
                            newPosition = currentIndex + 1;
                            DropDownItems[currentIndex].IsSelected = false;

                            if (newPosition <= DropDownItems.Count - 1)
                            {
                                DropDownItems[newPosition].IsSelected = true;
                                UpdateAutomationName(DropDownItems[newPosition].Model.Key, DropDownItems[newPosition].Model.Description);
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
            }
        }

        private void UpdateAutomationName(string value, string description)
        {
            AutomationNameProfileAttribute = string.Format(AUTOMATION_NAME_FORMAT, value, description);
        }

        /// <summary>
        /// Suppresses the drop-down while a modal dialog is open. Unapplied non-empty text opens a
        /// search dialog prefilled with it; otherwise a selection dialog opens.
        /// </summary>
        private void OpenLookupDialog()
        {
            IsDropDownOpened = false;
            doNotShowDropDown = true;

            if (!IsApplied && !string.IsNullOrWhiteSpace(AttributeValue))
            {
                var filter = new NdFilterViewModel
                {
                    UseBeginWith = true,
                    TextToFind = ValueWithoutExactSearchBrackets
                };

                // Restricts the dialog to the search page when a parent exists that cannot filter
                // and the model holds a value.
                var searchPageOnly = ParentViewModel is { ValueCanBeUsedToFilterChildItems: false } && Model.Value != null;

                var result = OpenLookupWindowForSearch(filter, searchPageOnly, ParentViewModel is { ValueCanBeUsedToFilterChildItems: false });

                if (result != null)
                {
                    // The dialog result is then applied through SetValueCommand like any other
                    // lookup selection.
                    IsApplied = false;
                    SetValueCommand.Execute(new PretendedAttributeValueToSet { LookupModels = result });
                }
            }
            else
            {
                OpenLookupWindowForSelect();
            }

            doNotShowDropDown = false;
        }

        /// <summary>
        /// The exact-search or multi-selection flag is passed so the dialog returns values in the
        /// matching form. Only a confirmed dialog changes the value.
        /// </summary>
        private void OpenLookupWindowForSelect()
        {
            var lookupViewModel = container.Resolve<INetDocumentLookupViewModel>();

            lookupViewModel.Initialize(
                Model.RepositoryId,
                Model.Id,
                ParentViewModel?.ValueWithoutExactSearchBrackets,
                Name,
                ValueWithoutExactSearchBrackets,
                ShouldConverToExactSearchValue || MultiValueSelectionEnabled,
                false,
                false,
                MultiValueSelectionEnabled,
                IncludeClosedItems,
                false);

            var result = dialogFactory.ShowDialog<ZentaNorLookup>(lookupViewModel, false);

            if (result.HasValue
                && result.Value)
            {
                IsApplied = false;
                SetValueCommand.Execute(new PretendedAttributeValueToSet { LookupModels = lookupViewModel.ResultValues });
            }
        }

        /// <summary>
        /// Returns the selected lookups, or null when the dialog is not confirmed. The parent value
        /// is passed only when the parent can filter children.
        /// </summary>
        private List<LookupItem> OpenLookupWindowForSearch(NdFilterViewModel filter, bool searchPageOnly, bool showParentWithChild)
        {
            var lookupViewModel = container.Resolve<INetDocumentLookupViewModel>();

            List<LookupItem> result = null;
            lookupViewModel.Filter = filter;

            var parentValue = ParentViewModel?.ValueCanBeUsedToFilterChildItems ?? false
                ? ParentViewModel.ValueWithoutExactSearchBrackets
                : string.Empty;

            lookupViewModel.Initialize(
                Model.RepositoryId,
                Model.Id,
                parentValue,
                Name,
                ValueWithoutExactSearchBrackets,
                MultiValueSelectionEnabled,
                searchPageOnly,
                showParentWithChild,
                MultiValueSelectionEnabled,
                IncludeClosedItems,
                true);

            if (dialogFactory.ShowDialog<ZentaNorLookup>(lookupViewModel, false) == true)
            {
                result = lookupViewModel.ResultValues;
            }

            return result;
        }

        /// <summary>
        /// Strips the outer braces only in exact-search mode. For example, "{abc}" becomes "abc"
        /// and "{}" becomes an empty string.
        /// </summary>
        public string RemoveSearchBrackets(string value)
        {
            if (!ShouldConverToExactSearchValue
                || string.IsNullOrEmpty(value)
                || !value.StartsWith("{")
                || !value.EndsWith("}"))
            {
                return value;
            }

            return value.Substring(1, value.Length - 2);
        }

        /// <summary>
        /// Does nothing unless CanBeCleared allows it, and hides validation errors after clearing.
        /// </summary>
        public void ClearAttributeValue()
        {
            if (CanBeCleared)
            {
                ClearProfileData();
                DisplayErrors = false;
            }

        }

        /// <summary>
        /// Resets the changed-by-user flag, because the new baseline equals the current value.
        /// </summary>
        public void SetInitialValue(string value)
        {
            initialProfileAttributeValue = value ?? string.Empty;
            Model.IsInitialValueChangedByUser = false;
        }

        #region Used Fields

        public string ValueWithoutExactSearchBrackets => RemoveSearchBrackets(AttributeValue);

        /// <summary>
        /// Raises a change only for a different instance, so WhenAny chains through the parent
        /// rebind only when needed.
        /// </summary>
        public ProfileAttributeViewModel ParentViewModel
        {
            get => parentViewModel;
            set
            {
                if (parentViewModel == value)
                {
                    return;
                }

                parentViewModel = value;
                this.RaisePropertyChanged(vm => vm.ParentViewModel);
            }
        }

        #region Defaulting

        public ProfileAttributeViewModel DefaultValueSourceViewModel
        {
            get => defaultValueSourceViewModel;
            set
            {
                if (defaultValueSourceViewModel == value)
                {
                    return;
                }

                defaultValueSourceViewModel = value;
                this.RaisePropertyChanged(vm => vm.DefaultValueSourceViewModel);
            }
        }
        #endregion

        public string Name => Model.Definition.Name;

        public string AutomationId => string.Format(PROFILE_ATTRIBUTE_AUTOMATION_ID_FORMAT, Model.Definition.Id, Model.Definition.Name);

        /// <summary>
        /// Required either by definition or because it prompts when empty.
        /// </summary>
        public bool IsRequired => Model.Definition.PromptIfEmpty || Model.Definition.IsRequired;

        public bool IsReadOnly => Model?.Definition?.IsReadOnly == true;

        public bool ForceUppercase => Model.Definition.ForceUppercase;

        public int MaxLength => Model.Definition.MaxLength;

        public int MaxLookupLength => Model.Definition.MaxLookupSize;

        /// <summary>
        /// Lookup is used only when the definition enables it and the lookup is visible.
        /// </summary>
        public bool UseLookup => Model.Definition.UseLookup && Model.Definition.IsLookupVisible;

        public NdAttributeType Type => Model.Definition.Type;

        public DateRangeViewModel DateRangeViewModel { get; set; }

        #endregion

        #region Public control binding fields

        /// <summary>
        /// Model.Value is written on every assignment, but a notification is raised only when the
        /// text actually changes.
        /// </summary>
        public string AttributeValue
        {
            get => attributeValue;
            set
            {
                Model.Value = value;
                this.RaiseAndSetIfChanged(ref attributeValue, value);
            }
        }

        public string AttributeDescription
        {
            get => attributeDescription;
            set => this.RaiseAndSetIfChanged(ref attributeDescription, value);
        }

        public bool IsDropDownOpened
        {
            get => isDropDownOpened;
            set => this.RaiseAndSetIfChanged(ref isDropDownOpened, value);
        }

        public List<ProfileAttributeDropDownItemViewModel> DropDownItems
        {
            get => dropDownItems;
            set => this.RaiseAndSetIfChanged(ref dropDownItems, value);
        }

        public bool IsInEditMode
        {
            get => isInEditMode;
            set => this.RaiseAndSetIfChanged(ref isInEditMode, value);
        }

        public bool IsApplied
        {
            get => isApplied;
            set => this.RaiseAndSetIfChanged(ref isApplied, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => this.RaiseAndSetIfChanged(ref isLoading, value);
        }

        public BitmapSource ClearImage => clearImage.Value;

        public bool ShowEmptyValueInEditView
        {
            get => showEmptyValueInEditView;
            set => this.RaiseAndSetIfChanged(ref showEmptyValueInEditView, value);
        }

        public bool IsValueEmpty
        {
            get => isValueEmpty;
            set => this.RaiseAndSetIfChanged(ref isValueEmpty, value);
        }

        public string ValueToolTip
        {
            get => valueToolTip;
            set => this.RaiseAndSetIfChanged(ref valueToolTip, value);
        }

        public string LookupDescriptionToolTip
        {
            get => lookupDescriptionToolTip;
            set => this.RaiseAndSetIfChanged(ref lookupDescriptionToolTip, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            private set => this.RaiseAndSetIfChanged(ref isEnabled, value);
        }

        public bool IsDisabeledAsWorkspaceBasedAttribute
        {
            get => isDisabeledAsWorkspaceBasedAttribute;
            private set => this.RaiseAndSetIfChanged(ref isDisabeledAsWorkspaceBasedAttribute, value);
        }

        public bool IsDisabeledAsDetermined
        {
            get => isDisabeledAsDetermined;
            private set => this.RaiseAndSetIfChanged(ref isDisabeledAsDetermined, value);
        }

        public string DisabledTooltip
        {
            get => disabledTooltip;
            private set => this.RaiseAndSetIfChanged(ref disabledTooltip, value);
        }

        public bool HasMultiValues
        {
            get => hasMultiValues;
            private set => this.RaiseAndSetIfChanged(ref hasMultiValues, value);
        }

        #region Dynamic AttributeFields
        public bool IsVisible
        {
            get => isVisible;
            set => this.RaiseAndSetIfChanged(ref isVisible, value);
        }

        /// <summary>
        /// Stored on the model and raises no change notification.
        /// </summary>
        public bool IsActive
        {
            get => Model.IsActive;
            set => Model.IsActive = value;
        }
        /// <summary>
        /// An enabled attribute can always be cleared. A disabled one only if it was disabled as
        /// determined and its default source is enabled.
        /// </summary>
        public bool CanBeCleared
        {
            get
            {
                if (!isEnabled)
                {
                    return IsDisabeledAsDetermined && defaultValueSourceViewModel?.IsEnabled == true;
                }
                return true;
            }
        }
        #endregion



        #endregion

        #region Public methods

        /// <summary>
        /// With ignoreValidation, cached validation results are cleared. Tooltips are rebuilt only
        /// when no disabled tooltip is given.
        /// </summary>
        public void DisableProfileAttribute(string disabledTooltip = null, bool isDisabeledAsWorkspaceBasedAttribute = false, bool ignoreValidation = false)
        {
            IsDisabeledAsWorkspaceBasedAttribute = isDisabeledAsWorkspaceBasedAttribute;
            DisabledTooltip = disabledTooltip;
            IsEnabled = false;

            Model.IgnoreValidation = ignoreValidation;
            if (ignoreValidation)
            {
                ClearValidationCache();
            }

            if (string.IsNullOrWhiteSpace(disabledTooltip)
                && Model.LookupValues != null)
            {
                BuildAttributeToolTips(Model.LookupValues);
            }
        }

        /// <summary>
        /// Tooltips are rebuilt only when the value tooltip is blank.
        /// </summary>
        public void EnableProfileAttribute()
        {
            IsEnabled = true;
            IsDisabeledAsWorkspaceBasedAttribute = false;
            DisabledTooltip = string.Empty;
            Model.IgnoreValidation = false;

            if (string.IsNullOrWhiteSpace(ValueToolTip))
            {
                BuildAttributeToolTips(Model.LookupValues);
            }
        }

        /// <summary>
        /// Only date attributes take their value from the date range view model. The caller must
        /// invoke this separately.
        /// </summary>
        public void InitializeDateRangeObserver()
        {
            if (Type == NdAttributeType.Date)
            {
                this.WhenAnyValue(i => i.DateRangeViewModel.Value)
                    .SubscribeSafe(change => AttributeValue = change, exceptionLogger)
                    .DisposeWith(this);
            }
        }

        /// <summary>
        /// Re-raising AttributeValue makes the validation base class re-check the current value.
        /// </summary>
        public void ForceValidation()
        {
            this.RaisePropertyChanged(vm => vm.AttributeValue);
        }

        /// <summary>
        /// Goes through SetValueCommand, so a lookup value is resolved again, not just reset as
        /// text.
        /// </summary>
        public void RestoreInitialValue()
        {
            SetValueCommand.Execute(new PretendedAttributeValueToSet { PretendedValue = initialProfileAttributeValue });
        }

        public bool IsAttributeValueEmpty => string.IsNullOrWhiteSpace(AttributeValue);

        public bool IsWorkspaceAttribute => Model.Definition.IsWorkspaceAttribute;

        public bool IsWorkspaceOrganizedAttribute => Model.Definition.IsWorkspaceOrganizedAttribute;

        /// <summary>
        /// Parses with invariant culture and throws for text that is not a date.
        /// </summary>
        public DateTime DateAttributeValue => DateTime.Parse(AttributeValue, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeLocal);

        public bool MultiValueSelectionEnabled => Model.Definition.UseLookup && Model.Definition.IsLookupVisible && Model.Definition.AllowMultipleValues && AllowMultipleValues;

        public string AutomationNameProfileAttribute
        {
            get => automationNameProfileAttribute;
            set => this.RaiseAndSetIfChanged(ref automationNameProfileAttribute, value);
        }

        #endregion

        #region Private functions

        /// <summary>
        /// A dependent attribute accepts a child's value only while empty. Any other attribute
        /// accepts it while unapplied.
        /// </summary>
        private bool CanBeInitializedByChildAttribute => (IsDeterminedByOtherAttribute && string.IsNullOrWhiteSpace(AttributeValue)) || (!IsDeterminedByOtherAttribute && !IsApplied);

        private bool IsDeterminedByOtherAttribute => Model?.Definition?.DependencyType == NdDependencyType.DependentProfile;

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true when applied, or when dependent
        /// with non-blank text.
        /// </summary>
        private bool ValueCanBeUsedToFilterChildItems => IsApplied || IsDeterminedByOtherAttribute && !string.IsNullOrWhiteSpace(AttributeValue);

        /// <summary>
        /// Children are notified only when the list really changes. Both null, or the same count
        /// with every old item equal to some new item, means no change; for example, [A, B]
        /// replaced by [B, A]. Null replaced by an empty list does notify, because the counts
        /// compare as null and 0. Hidden attributes never notify.
        /// </summary>
        private void SetLookupValues(List<LookupItem> lookupValues)
        {
            HasMultiValues = lookupValues?.Count() > 1;
            var shouldTriggerChildChanged = !(
                // If lists were empty, or
                Model.LookupValues == null
                && lookupValues == null
                ||
                // The lists are same length, and
                Model.LookupValues?.Count() == lookupValues?.Count()
                &&
                // All items are the same
                Model.LookupValues.TrueForAll(item => lookupValues.Any(item.Equals)));

            Model.LookupValues = lookupValues;
            if (IsVisible && shouldTriggerChildChanged)
            {
                LookupValuesChangedCommand?.Execute(this);
            }
        }

        /// <summary>
        /// Resets the value and every derived display field, and drops the stored lookups.
        /// </summary>
        private void ClearProfileData()
        {
            AttributeValue = string.Empty;
            AttributeDescription = string.Empty;
            ValueToolTip = string.Empty;
            LookupDescriptionToolTip = string.Empty;
            IsApplied = false;
            SetLookupValues(null);
        }

        #endregion

        #region Public commands

        public IReactiveCommand<object> EditGotFocusCommand { get; set; }

        public IReactiveCommand<object> EditLostFocusCommand { get; set; }

        public IReactiveCommand<object> CancelInputCommand { get; set; }

        public IReactiveCommand<object> OpenLookupDialogCommand { get; set; }

        public IReactiveCommand<object> ClearLookupValueCommand { get; set; }

        public IReactiveCommand<object> SearchAndUpdateDropDown { get; set; }

        public IReactiveCommand<object> SelectPreviousElementInDropDown { get; set; }

        public IReactiveCommand<object> SelectNextElementInDropDownOrOpenDropDown { get; set; }

        public IReactiveCommand<object> SetValueCommand { get; set; }

        public IReactiveCommand<object> FindAndApplyAttributeValueCommand { get; set; }

        /// <summary>
        /// Assigned from outside and may be null, which is why it is invoked with a null check.
        /// </summary>
        public IReactiveCommand<object> LookupValuesChangedCommand { get; set; }
        #endregion

        #region Automation Ids

        public string AutomationIdClear => @"Clear:" + Name;

        public string AutomationIdLookup => @"Lookup:" + Name;

        #endregion

        #region extended properties

        /// <summary>
        /// Search options set by Initialize. They are read by the lookup queries and the pipelines.
        /// </summary>
        public bool ShouldConverToExactSearchValue { get; set; }

        public bool UseBeginWith { get; set; }

        public bool AllowMultipleValues { get; set; }

        public bool IncludeClosedItems { get; set; }

        #endregion

        /// <summary>
        /// Direction for keyboard navigation in the drop-down.
        /// </summary>
        private enum DropdownDirection
        {
            Down,
            Up
        }
    }
}
