/*
 * A reactive view model base for a version details pane that turns the selected version and its
 * document into title text, source-version text and promote/demote button state. Assigning
 * VersionInfo runs RefreshVersionInfo, which reads DocumentInfo fields without a null check, so
 * DocumentInfo should be set first. UpdateReadOnlyState and CanSetOfficialVersion are separate
 * entry points. The first derives the read-only flag and its tooltip. The second shows a message
 * through the message provider and returns false when the document is signed, locked or on hold.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Enums;

using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public class VersionDetailsInfoViewModelBase : DialogReactiveObject
  {
    private VersionInformationModel versionInfo;
    private string description;
    private bool hasDescriptionChanges;
    private bool versionDetailInfoLoaded;
    private bool showDescriptionError;
    private bool showInstantOperationsError;
    private DocumentInfo documentInfo;
    private string title;
    private string createdFrom;
    private bool isInfoReadOnly;
    private string infoReadOnlyToolTip;
    /// <summary>
    /// Protected so derived view models can show messages through the same provider.
    /// </summary>
    protected IMessageProvider cbp;
    private readonly ICabinetManagementAdapter cabinetManagementAdapter;
    private readonly IEchoingServiceAdapter echoingServiceAdapter;
    private bool showPromoteDemoteButton;
    private string promoteDemoteText;
    private string promoteDemoteCaption;
    private bool enablePromoteDemoteButton;

    public VersionDetailsInfoViewModelBase(IMessageProvider messageProvider, ICabinetManagementAdapter cabinetManagementAdapter, IEchoingServiceAdapter echoingServiceAdapter)
    {
      this.cbp = messageProvider;
      this.cabinetManagementAdapter = cabinetManagementAdapter;
      this.echoingServiceAdapter = echoingServiceAdapter;
    }

    private void RefreshVersionInfo()
    {
      if (this.VersionInfo != null)
      {
        // A blank name keeps only the label. For example, label "1.2" with name "Draft" gives
        // "1.2: Draft", and label "1.2" with an empty name gives "1.2".
        this.Title = string.IsNullOrWhiteSpace(this.VersionInfo.VersionName) ? this.versionInfo.VersionLabel : this.VersionInfo.VersionLabel + ": " + this.VersionInfo.VersionName;

        this.UpdateCreatedFrom();

        // Compares only the character at index 1 of the label against '0'. The label must be
        // non-null and at least two characters long, or this line throws. For example, "10" gives
        // false and "11" gives true.
        this.LatestVersionIsSubversion = this.DocumentInfo.LatestVersionLabel[1] != '0';

        var echoingEvent = this.echoingServiceAdapter.GetDocumentEchoInfoByIdAndVersion(this.DocumentInfo.Id, this.VersionInfo.Number);

        // A null echo event makes both comparisons true, so the button is disabled only when the
        // state is Error or Leaking.
        this.EnablePromoteDemoteButton = echoingEvent?.State != EchoingFileState.Error && echoingEvent?.State != EchoingFileState.Leaking;

        // All conditions must hold for the button to show. Because && short-circuits, the cabinet
        // settings are fetched only when every earlier check passes. The call blocks on .Result,
        // and a null settings object yields false.
        this.ShowPromoteDemoteButton = this.DocumentInfo.VersionsCount > 1
          && this.versionInfo.IsLatest
          && !this.versionInfo.IsLocked
          && !this.DocumentInfo.IsLocked
          && !this.DocumentInfo.IsSigned
          && !this.DocumentInfo.IsOnHold
          && !this.DocumentInfo.IsArchived
          && this.cabinetManagementAdapter.GetCabinetSettings(this.DocumentInfo.CabinetId).Result?.VersionScheme == VersionScheme.Subversion;

        // The caption and the button text follow the same flag: promote when the latest version is
        // a subversion, otherwise demote.
        this.PromoteDemoteCaption = this.LatestVersionIsSubversion ? Resources.PromoteCaption : Resources.DemoteCation;

        this.PromoteDemoteButtonText = this.LatestVersionIsSubversion ? Resources.PromoteButtonText : Resources.DemoteButtonText;

        // HasStatuses is computed and has no backing field, so its change notification is raised
        // by hand whenever the version changes.
        this.RaisePropertyChanged(nameof(this.HasStatuses));
      }
      else
      {
        // Only the text fields are cleared. The button flags, labels and LatestVersionIsSubversion
        // keep their previous values.
        this.Title = null;
        this.CreatedFrom = null;
      }
    }

    private void UpdateCreatedFrom()
    {
      // A CreatedFrom of zero is treated as having no source version, so the text is cleared.
      if (this.VersionInfo.CreatedFrom == 0)
      {
        this.CreatedFrom = null;
        return;
      }

      // Uses the label-only format when the source version has no name. Otherwise it uses the
      // format that takes both label and name.
      this.CreatedFrom = string.IsNullOrWhiteSpace(this.VersionInfo.CreatedFromName)
        ? string.Format(Resources.VersionInfoFormat, this.VersionInfo.CreatedFromLabel)
        : string.Format(Resources.VersionInfoWithNameFormat, this.VersionInfo.CreatedFromLabel, this.VersionInfo.CreatedFromName);
    }

    public void UpdateReadOnlyState(bool isDocumentOnHold, bool isDocumentLocked)
    {
      // Read-only when either flag is set.
      this.IsInfoReadOnly = isDocumentOnHold || isDocumentLocked;

      // When both flags are set, the locked tooltip wins. When neither is set, the on-hold tooltip
      // is still assigned but IsInfoReadOnly is false.
      this.InfoReadOnlyToolTip = isDocumentLocked ? Resources.LockedDocumentCannotBeModifiedToolTip : Resources.DocumentOnHoldIsLockedToolTip;
    }

    public bool CanSetOfficialVersion()
    {
      // Checked in order signed, locked, on hold. The first match shows its message and returns,
      // so the user sees at most one message.
      if (this.DocumentInfo.NullCheck(i => i.IsSigned))
      {
        this.cbp.ShowInformation(Resources.OfficialVersionCanNotBeChangedDocumentSigned);
        return false;
      }

      if (this.DocumentInfo.NullCheck(i => i.IsLocked))
      {
        this.cbp.ShowInformation(Resources.OfficialVersionCanNotBeChangedDocumentIsLocked);
        return false;
      }

      if (this.DocumentInfo.NullCheck(i => i.IsOnHold))
      {
        this.cbp.ShowInformation(Resources.OfficialVersionCanNotBeChangedDocumentHold);
        return false;
      }

      return true;
    }

    public bool HasStatuses => this.VersionInfo != null && (this.VersionInfo.IsRevoked || this.VersionInfo.IsLocked || this.VersionInfo.IsOfficial);
 
    /// <summary>
    /// Written by RefreshVersionInfo and by derived classes.
    /// </summary>
    public bool LatestVersionIsSubversion { get; protected set; }

    public string Title
    {
      get => this.title;
      set => this.RaiseAndSetIfChanged(ref this.title, value);
    }

    public string CreatedFrom
    {
      get => this.createdFrom;
      set => this.RaiseAndSetIfChanged(ref this.createdFrom, value);
    }

    public DocumentInfo DocumentInfo
    {
      get => this.documentInfo;
      set => this.RaiseAndSetIfChanged(ref this.documentInfo, value);
    }

    public bool IsInfoReadOnly
    {
      get => this.isInfoReadOnly;
      private set => this.RaiseAndSetIfChanged(ref this.isInfoReadOnly, value);
    }

    public string InfoReadOnlyToolTip
    {
      get => this.infoReadOnlyToolTip;
      private set => this.RaiseAndSetIfChanged(ref this.infoReadOnlyToolTip, value);
    }

    public VersionInformationModel VersionInfo
    {
      get => this.versionInfo;
      set
      {
        this.RaiseAndSetIfChanged(ref this.versionInfo, value);
        // Refresh runs on every assignment, even when the same value is assigned again and no
        // change notification is raised.
        this.RefreshVersionInfo();
      }
    }

    public bool HasDescriptionChanges
    {
      get => this.hasDescriptionChanges;
      set => this.RaiseAndSetIfChanged(ref this.hasDescriptionChanges, value);
    }

    public string Description
    {
      get => this.description;
      set => this.RaiseAndSetIfChanged(ref this.description, value);
    }

    public bool IsVersionDetailInfoLoaded
    {
      get => this.versionDetailInfoLoaded;
      set => this.RaiseAndSetIfChanged(ref this.versionDetailInfoLoaded, value);
    }

    public bool ShowDescriptionError
    {
      get => this.showDescriptionError;
      set => this.RaiseAndSetIfChanged(ref this.showDescriptionError, value);
    }

    public bool ShowInstantOperationsError
    {
      get => this.showInstantOperationsError;
      set => this.RaiseAndSetIfChanged(ref this.showInstantOperationsError, value);
    }

    public bool ShowPromoteDemoteButton
    {
      get => this.showPromoteDemoteButton;
      set => this.RaiseAndSetIfChanged(ref this.showPromoteDemoteButton, value);
    }

    public bool EnablePromoteDemoteButton
    {
      get => this.enablePromoteDemoteButton;
      set => this.RaiseAndSetIfChanged(ref this.enablePromoteDemoteButton, value);
    }

    public string PromoteDemoteButtonText
    {
      get => this.promoteDemoteText;
      set => this.RaiseAndSetIfChanged(ref this.promoteDemoteText, value);
    }

    public string PromoteDemoteCaption
    {
      get => this.promoteDemoteCaption;
      set => this.RaiseAndSetIfChanged(ref this.promoteDemoteCaption, value);
    }

    /// <summary>
    /// None of the command properties are assigned in this class. Their setters are public.
    /// </summary>
    public IReactiveCommand<object> PromoteDemoteCommand { get; set; }

    public IReactiveCommand<object> MakeVersionOfficial { get; set; }

    public IReactiveCommand<object> CancelChangeDescription { get; set; }

    public IReactiveCommand<object> SaveDescription { get; set; }

    public IReactiveCommand<object> UpdateVersionDescription { get; set; }

    /// <summary>
    /// Needs VersionInfo set, or this throws. For example, version number 3 gives
    /// "VersionDetailsInfo_3".
    /// </summary>
    public string AutomationId => $"VersionDetailsInfo_{this.VersionInfo.Number}";
  }
}
