/*
 * Represents one document in a Home list, opened in online mode, with favorites kept in sync with
 * the server. It builds on the shared document base class and overrides some of its hooks.
 * Initialize fills in the name, extension and identifier and marks email items. It then starts the
 * base document data with a single "online" value. Opening skips the base version checks, and a
 * change to IsFavorite runs an add or remove call on a background task.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;


namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter;


public class HomeDocumentListItemViewModel : DocumentWithContextMenuViewModelBase
{
    #region Fields

    private readonly IZentaNorAdapter zentaNorAdapter;
    private bool isFavorite;
    private readonly ILocalCachedDocumentsAdapter localCachedDocumentsAdapter;

    #endregion Fields

    public HomeDocumentListItemViewModel(
        IExceptionLogger exceptionLogger,
        IZentaNorAdapter zentaNorAdapter,
        IEchoingServiceAdapter echoingServiceAdapter,
        IDialogFactory dialogFactory,
        ViewModelFactory viewModelFactory,
        IEventStream eventStream,
        INdFileExplorerAdapter ndFileExplorerAdapter,
        INotificationsSettingsAdapter notificationsSettingsAdapter,
        IInjectionContainer container,
        IKeyboardHelper keyboardHelper,
        IEnvironmentHelper environmentHelper,
        ISplunkEventsPublisher splunkEventsPublisher,
        IDlpRuleChecker dlpRuleChecker,
        IModifyAccessHelper modifyAccessHelper,
        IDocumentActualityOfContentConfirmationHelper documentActualityOfContentConfirmationHelper, 
        ILocalCachedDocumentsAdapter localCachedDocumentsAdapter) :
        base(echoingServiceAdapter, exceptionLogger, dialogFactory, viewModelFactory, eventStream,
            ndFileExplorerAdapter, notificationsSettingsAdapter, container, keyboardHelper, environmentHelper,
            splunkEventsPublisher, dlpRuleChecker, modifyAccessHelper, documentActualityOfContentConfirmationHelper)
    {
        this.zentaNorAdapter = zentaNorAdapter;
        this.localCachedDocumentsAdapter = localCachedDocumentsAdapter;
        // Set before the IsFavorite subscription exists, so the starting true does not trigger an
        // AddFavorites call.
        IsFavorite = true;
        IsEnabled = true;

        // From now on, each change of IsFavorite goes to the server through OnIsFavoriteChanged.
        this.ObservableForProperty(x => x.IsFavorite).SubscribeSafe(_ => OnIsFavoriteChanged(), exceptionLogger);

        // Online opening is on from the start, so GetDefaultVersionNumber returns null unless this
        // flag is later cleared.
        UseOnlineModeForOpening = true;
    }

    public void Initialize(string envelopeId, string documentIdentifier, string documentName, string extension)
    {
        Name = documentName;
        Extension = extension;
        Identifier = documentIdentifier;
        AutomationId = documentIdentifier + "_" + extension;
        // Email detection uses only the extension, so the same extension always gives the same
        // IsEmailItem result.
        IsEmailItem = FileExtensionHelper.IsMessageExtension(Extension);

        // The online state is a one-value stream that emits true, and no version number is given,
        // so the document data starts with no fixed version.
        InitializeDocumentData(envelopeId, versionNumber: null, isOnline: Observable.Return(true));
    }

    private void OnIsFavoriteChanged()
    {
        Task.Run(() =>
        {
            if (IsFavorite)
            {
                // Uses the parent's header and this item's index in it; both are null when there
                // is no Parent.
                zentaNorAdapter.AddFavorites(EnvelopeId, null, Parent?.Header, null, Parent?.Items.IndexOf(this));
            }
            else
            {
                zentaNorAdapter.RemoveFavorites(EnvelopeId);
            }
        });
    }

    protected override void OpenVersion(int? versionNumber, Action<int?> openAction,
        bool checkDocumentOrVersionIsDeleted = true)
    {
        // Calls the open action directly with the requested version, ignoring
        // checkDocumentOrVersionIsDeleted, so the base class's deleted-item check is not applied
        // here.
        openAction.Invoke(versionNumber);
    }

    #region Public properties

    /// <summary>
    /// The check-in entry is always hidden for Home documents.
    /// </summary>
    public override bool IsCheckInMenuVisible => false;

    public bool IsFavorite
    {
        get => isFavorite;
        set => this.RaiseAndSetIfChanged(ref isFavorite, value);
    }

    protected override int? GetDefaultVersionNumber()
    {
        // Only when online opening is turned off does the default come from the locally cached
        // official version; a missing cache entry also gives null.
        if(!UseOnlineModeForOpening)
        {
            return localCachedDocumentsAdapter.GetOfficialDocumentVersionInfo(EnvelopeId)?.Version;
        }
        return null; 
    }

    /// <summary>
    /// Email items open their official version.
    /// </summary>
    protected override bool UseOfficialVersionForEmails => true;

    public HomeSectionItemViewModel Parent { get; set; }

    /// <summary>
    /// The icon is looked up from the extension alone.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapSource Image =>
        ExtensionImageProvider.GetImage(Extension);

    #endregion Public properties
}
