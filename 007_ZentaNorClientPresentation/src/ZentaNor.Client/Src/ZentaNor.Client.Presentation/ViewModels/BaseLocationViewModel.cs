/*
 * Base view model for one storage location in the client: it holds the location's profile
 * attributes, the selected profile template, error and focus state, and two shared images. The
 * constructor mirrors the selection of the injected ProfileTemplatesViewModel into
 * SelectedProfileTemplate. A derived class calls InitializeViewModel, which calls
 * InitializeLocationMetaData and then watches AreProfileAttributesLoading to finish a bunch load.
 * It then starts LoadLocationPath through taskFactoryHelper. SetProfileAttributes swaps in a new
 * attribute list and reports its models to promptIfEmptyHelper. The path helpers fetch an item's
 * path from the file explorer adapter, reverse it and turn it into address bar items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Views;

namespace ZentaNor.Client.Presentation.ViewModels;

/// <summary>
/// Derived classes supply the image, name and security-template flag, plus the two abstract hooks
/// that InitializeViewModel calls.
/// </summary>
public abstract class BaseLocationViewModel : ViewModelReactiveObject, IProfileTemplatesAwareViewModel
{
    private readonly ITaskFactoryHelper taskFactoryHelper;

    private bool _isProfileAttributesLoading;

    private ProfileAttributesReactiveList _profileAttributes;

    private NdProfileTemplate _selectedProfileTemplate;

    private bool _areProfileTemplatesEnabled;

    private string _cabinetId;

    private string _errorText;

    private bool _hasError;

    private bool _bringIntoView;

    private string _toolTipPath;

    private bool _isCloseButtonFocused;

    private const string DELETE_BUTTON_IMAGE = "pack://application:,,,/ZentaNor;component/Images/16x16/close_folder.png";

    private const string ERROR_INFO_IMAGE = "pack://application:,,,/ZentaNor;component/Images/error_info.png";

    private bool _areProfileAttributesLoading;

    private bool _showProfileAndSecurityPanel;

    private bool _canRemoveLocation;

    /// <summary>
    /// Created on first access and shared by every instance. Freeze makes the bitmap immutable, so
    /// WPF allows it to be read from any thread.
    /// </summary>
    private static readonly Lazy<BitmapImage> deleteImage = new(() =>
    {
        BitmapImage bitmapImage = new(new Uri(DELETE_BUTTON_IMAGE));
        bitmapImage.Freeze();
        return bitmapImage;
    });

    private static readonly Lazy<BitmapImage> errorInfoImage = new(() =>
    {
        BitmapImage bitmapImage = new(new Uri(ERROR_INFO_IMAGE));
        bitmapImage.Freeze();
        return bitmapImage;
    });

    [CanBeNull]
    protected List<ProfileAttribute> LocationProfileAttributes;

    [NotNull]
    protected readonly IPromptIfEmptyHelper promptIfEmptyHelper;

    public bool IsForNewDocument { get; set; } = true;

    public abstract BitmapSource LocationImage { get; }

    public abstract string LocationName { get; }

    public abstract bool ShowSecurityTemplates { get; }

    /// <summary>
    /// Each setter here goes through RaiseAndSetIfChanged, which stores the value and raises
    /// PropertyChanged only when the new value differs from the old one.
    /// </summary>
    public bool IsProfileAttributesLoading
    {
        get
        {
            return _isProfileAttributesLoading;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _isProfileAttributesLoading, value, "IsProfileAttributesLoading");
        }
    }

    /// <summary>
    /// Get-only, so replacing the list in SetProfileAttributes has to raise the change notification
    /// by hand.
    /// </summary>
    public ProfileAttributesReactiveList ProfileAttributes => _profileAttributes;

    public BitmapSource DeleteImage => deleteImage.Value;

    public BitmapSource ErrorInfoImage => errorInfoImage.Value;

    public NdProfileTemplate SelectedProfileTemplate
    {
        get
        {
            return _selectedProfileTemplate;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _selectedProfileTemplate, value, "SelectedProfileTemplate");
        }
    }

    public bool AreProfileTemplatesEnabled
    {
        get
        {
            return _areProfileTemplatesEnabled;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _areProfileTemplatesEnabled, value, "AreProfileTemplatesEnabled");
        }
    }

    public bool IsCloseButtonFocused
    {
        get
        {
            return _isCloseButtonFocused;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _isCloseButtonFocused, value, "IsCloseButtonFocused");
        }
    }

    /// <summary>
    /// Only the derived classes can get or set this property.
    /// </summary>
    protected NdProfileTemplate RecentProfileTemplate { get; set; }

    public IReactiveCommand<object> OnLocationRemoved { get; set; }

    public IReactiveCommand<object> OnLoadingFinished { get; set; }

    public bool ShowProfileAndSecurityPanel
    {
        get
        {
            return _showProfileAndSecurityPanel;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _showProfileAndSecurityPanel, value, "ShowProfileAndSecurityPanel");
        }
    }

    public string ErrorText
    {
        get
        {
            return _errorText;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _errorText, value, "ErrorText");
        }
    }

    public bool HasError
    {
        get
        {
            return _hasError;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _hasError, value, "HasError");
        }
    }

    public bool BringIntoView
    {
        get
        {
            return _bringIntoView;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _bringIntoView, value, "BringIntoView");
        }
    }

    public string PathToolTip
    {
        get
        {
            return _toolTipPath;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _toolTipPath, value, "PathToolTip");
        }
    }

    public bool AreProfileAttributesLoading
    {
        get
        {
            return _areProfileAttributesLoading;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _areProfileAttributesLoading, value, "AreProfileAttributesLoading");
        }
    }

    public bool CanRemoveLocation
    {
        get
        {
            return _canRemoveLocation;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _canRemoveLocation, value, "CanRemoveLocation");
        }
    }

    public bool IsBunchLoad { get; set; }

    protected bool ShowGroupedAttributes { get; set; }

    public IExceptionLogger Logger { get; private set; }

    public IMessageProvider MessageProvider { get; private set; }

    protected INdFileExplorerAdapter NdFileExplorerAdapter { get; private set; }

    public INdProfileAttributesGroupAdapter NdProfileAttributesGroupAdapter { get; private set; }

    public ProfileTemplatesViewModel ProfileTemplatesViewModel { get; private set; }

    public string AutomationId { get; protected set; }

    /// <summary>
    /// The order of steps matters: dependencies are stored first, and the subscription that reads
    /// Logger is created after it.
    /// </summary>
    public BaseLocationViewModel(IExceptionLogger exceptionLogger, ICabinetManagementAdapter cabinetManagementAdapter, INdFileExplorerAdapter ndFileExplorerAdapter, ITaskFactoryHelper taskFactoryHelper, IMessageProvider messageProvider, INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter, ProfileTemplatesViewModel profileTemplatesViewModel, IPromptIfEmptyHelper promptIfEmptyHelper)
    {
        Logger = exceptionLogger;
        MessageProvider = messageProvider;
        NdFileExplorerAdapter = ndFileExplorerAdapter;
        NdProfileAttributesGroupAdapter = ndProfileAttributesGroupAdapter;
        this.taskFactoryHelper = taskFactoryHelper;
        // Starts with an empty list, so ProfileAttributes is non-null until SetProfileAttributes
        // replaces it.
        _profileAttributes = new ProfileAttributesReactiveList();
        // The tooltip shows the loading text until some other code assigns a path.
        PathToolTip = Resources.LoadingIndicatorText;
        ProfileTemplatesViewModel = profileTemplatesViewModel;
        this.promptIfEmptyHelper = promptIfEmptyHelper;
        // ObservableForProperty skips the initial value by default, so only selections made after
        // construction are copied here. The subscription is disposed together with this view
        // model.
        ProfileTemplatesViewModel.ObservableForProperty((ProfileTemplatesViewModel vm) => vm.SelectedProfileTemplate).SubscribeUISafe(delegate (IObservedChange<ProfileTemplatesViewModel, NdProfileTemplate> template)
        {
            SelectedProfileTemplate = template.Value;
        }, Logger).DisposeWith(this);
        // This view model owns the templates view model and disposes it when it is itself
        // disposed.
        ProfileTemplatesViewModel.DisposeWith(this);
    }

    /// <summary>
    /// A null attributesList is stored as is, and null is then passed on as the model sequence.
    /// </summary>
    public void SetProfileAttributes(ProfileAttributesReactiveList attributesList, string cabinetId, bool isDocumentAdministrator, bool isNewDocument)
    {
        _profileAttributes = attributesList;
        IEnumerable<ProfileAttribute> attributeModels;
        if (attributesList == null)
        {
            attributeModels = null;
        }
        else
        {
            // Select is lazy: the models are read from the list only when UpdateTreatAsRequired
            // enumerates them.
            attributeModels = attributesList.Select((ProfileAttributeViewModel attribute) => attribute.Model);
        }
        promptIfEmptyHelper.UpdateTreatAsRequired(attributeModels, cabinetId, isDocumentAdministrator, isNewDocument);
        // Raised last, so bindings see the new list only after the treat-as-required rules have
        // been updated.
        RaisePropertyChanged(nameof(ProfileAttributes));
    }

    /// <summary>
    /// Marks every attribute for display, leaves edit mode on each one and hands the invalid ones,
    /// in list order, to the focus helper.
    /// </summary>
    protected void ValidateProfileAttributes()
    {
        List<ProfileAttributeViewModel> invalidAttributes = new();
        foreach (ProfileAttributeViewModel profileAttribute in ProfileAttributes)
        {
            // IsValid is read before ForceValidation runs. DisplayErrors and the invalid list
            // therefore reflect the state before the forced validation. For example, with
            // attributes A, B and C where only B reads invalid, B alone shows errors and is passed
            // to the focus helper.
            bool isValid = profileAttribute.IsValid;
            profileAttribute.DisplayErrors = !isValid;
            profileAttribute.IsInEditMode = false;
            profileAttribute.ForceValidation();
            if (!isValid)
            {
                invalidAttributes.Add(profileAttribute);
            }
        }

        ProfileAttributesHelper.SetFocusToFirstInvalidProfile(invalidAttributes);
    }

    /// <summary>
    /// A null locationId leaves AutomationId empty rather than null.
    /// </summary>
    protected void InitializeViewModel(string locationId)
    {
        AutomationId = locationId ?? "";
        this.InitializeSelectedProfileTemplateSubscription();
        InitializeLocationMetaData();
        // WhenAnyValue emits the current value at once. So if IsBunchLoad is already true and
        // loading is already false, the bunch-load completion runs during this call.
        this.WhenAnyValue((BaseLocationViewModel vm) => vm.AreProfileAttributesLoading).SubscribeUISafe(delegate (bool loading)
        {
            // Runs once for each bunch load. Resetting IsBunchLoad stops later false values from
            // enabling templates, clearing the selection and validating again.
            if (IsBunchLoad && !loading)
            {
                AreProfileTemplatesEnabled = true;
                ProfileTemplatesViewModel.SelectedProfileTemplate = null;
                IsBunchLoad = false;
                ValidateProfileAttributes();
            }
        }, Logger).DisposeWith(this);
        // Started only after metadata and every subscription are set up.
        taskFactoryHelper.StartNew(LoadLocationPath);
    }

    /// <summary>
    /// Returns 0 when GetDirectories has no result, so a failed call counts the same as having no
    /// repositories.
    /// </summary>
    protected int GetUserRepositoriesCount()
    {
        OperationResult<List<StorageItemInfo>> directories = NdFileExplorerAdapter.GetDirectories(null);
        if (!directories.HasResult)
        {
            return 0;
        }

        return directories.Result.Count;
    }

    protected List<NdPathItem> GetLocationPathFromServer(StorageItemInfo locationInfo)
    {
        // The list from the adapter is reversed in place. A path returned as [C, B, A] becomes [A,
        // B, C].
        List<NdPathItem> result = NdFileExplorerAdapter.GetItemPath(locationInfo).ToResultOrException(false);
        result.Reverse();
        return result;
    }

    /// <summary>
    /// Each path item maps to exactly one address bar item, in the same order. The item keeps the
    /// source NdPathItem as its Tag. Whether the item shows in the address bar depends on its
    /// storage type, the repository count and repositoryId.
    /// </summary>
    protected List<AddressBarItemViewModel> ConvetPathToAddressBarItem(List<NdPathItem> path, int repositoriesCount, string repositoryId)
    {
        return path.Select((NdPathItem se) => new AddressBarItemViewModel
        {
            Title = se.Name,
            Tag = se,
            IsVisibleInAddressbar = PathGeneratorHelper.IsStorageItemTypeVisible(se.Type, repositoriesCount, repositoryId, NdFileExplorerAdapter, null)
        }).ToList();
    }

    /// <summary>
    /// Called synchronously from InitializeViewModel, after AutomationId is set and before the
    /// loading subscription exists.
    /// </summary>
    protected abstract void InitializeLocationMetaData();

    /// <summary>
    /// Invoked through taskFactoryHelper.StartNew as the last step of InitializeViewModel.
    /// </summary>
    protected abstract void LoadLocationPath();
}
