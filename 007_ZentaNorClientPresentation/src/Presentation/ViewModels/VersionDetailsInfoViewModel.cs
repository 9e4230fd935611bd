/*
 * Lets the user edit and save the description of a document version. SaveDescription trims the
 * text and checks it with VersionDescriptionValidator. A valid text is sent to the server on a
 * background thread, and the outcome comes back as an Action that runs on the UI thread.
 * CancelChangeDescription restores the stored description. Both commands are enabled only while
 * HasDescriptionChanges is true, and that flag is driven by merged streams of edits, cancels and
 * VersionInfo replacements. Either command also clears keyboard focus.
 */
namespace ZentaNor.Client.Presentation.ViewModels
{
  using System;
  using System.Reactive.Linq;
  using System.Windows.Input;

  using ZentaNor.Client.Common.Contracts;
  using ZentaNor.Client.Common.Contracts.Interfaces;
  using ZentaNor.Client.Common.Contracts.Models;
  using ZentaNor.Client.Common.Infrastructure;
  using ZentaNor.Client.Presentation.Tools;
  using ZentaNor.Rest.Contracts.Models;

  using ReactiveUI;

  using ObservableExtensions = ZentaNor.Client.Presentation.Tools.ObservableExtensions;
  using VersionDescriptionValidator = ZentaNor.Client.Presentation.Tools.VersionDescriptionValidator;

  public class VersionDetailsInfoViewModel : VersionDetailsInfoViewModelBase
  {
    private readonly INdFileExplorerAdapter adapter;

    private readonly IInternetConnectionAdapter internetConnectionAdapter;

    private DocumentInfo documentInfo;

    public VersionDetailsInfoViewModel(
      IExceptionLogger exceptionLogger,
      INdFileExplorerAdapter adapter,
      IMessageProvider messageProvider,
      IInternetConnectionAdapter internetConnectionAdapter,
      ICabinetManagementAdapter cabinetManagementAdapter,
      IEchoingServiceAdapter echoingServiceAdapter)
      : base(messageProvider, cabinetManagementAdapter, echoingServiceAdapter)
    {
      this.adapter = adapter;
      this.internetConnectionAdapter = internetConnectionAdapter;

      // ObservableForProperty skips the current value by default, so StartWith(false) keeps both
      // commands disabled until the first real change.
      var hasDescriptionChangesObservable = this.ObservableForProperty(x => x.HasDescriptionChanges).Select(change => change.Value).StartWith(false);
      this.CancelChangeDescription = ReactiveCommand.Create(hasDescriptionChangesObservable);
      this.CancelChangeDescription.SubscribeSafe(
        _ => { this.Description = this.VersionInfo.Description; },
        exceptionLogger);

      this.SaveDescription = ReactiveCommand.Create(hasDescriptionChangesObservable);

      // Each save first hides the loaded state and then maps to an observable of one Action.
      // Switch keeps only the latest save, so the result of an earlier request still in flight is
      // dropped. The finally block restores the loaded state even if the action throws.
      this.SaveDescription.Do(
        _ =>
          {
            this.Description = this.Description?.Trim();

            this.IsVersionDetailInfoLoaded = false;
          })
          .Select(
            _ =>
              {
                if (VersionDescriptionValidator.Validate(this.Description))
                {
                  return this.UpdateVersionDescriptionObservable();
                }

                // An invalid description never reaches the server. It only produces an action that
                // shows the validation message.
                return Observable.Return((Action) this.ShowVersionDescriptionValidationMessage);
              })
          .Switch()
          .SubscribeUISafe(
            action =>
              {
                try
                {
                  action();
                }
                finally
                {
                  this.IsVersionDetailInfoLoaded = true;
                }
              },
            exceptionLogger);



      var versionInfoObservable = this.ObservableForProperty(x => x.VersionInfo);
      // A new VersionInfo resets the edited text and recomputes read-only state. The locked flag
      // is read only when DocumentInfo is a StorageItemInfo and is false otherwise.
      versionInfoObservable.SubscribeUISafe(
        _ =>
          {
            this.Description = this.VersionInfo.Description;
            this.UpdateReadOnlyState(this.DocumentInfo.NullCheck(i => i.IsOnHold), (this.DocumentInfo as StorageItemInfo)?.IsLocked ?? false);
          },
        exceptionLogger);

      var cleanDescriptionObservable = Observable.Merge(this.CancelChangeDescription, versionInfoObservable);
      // Only the first edit that differs from the stored description raises the flag. Typing the
      // original text back does not lower it; only cancel, a new VersionInfo or a successful save
      // does.
      var descriptionObservable = this.ObservableForProperty(x => x.Description).Where(descrObs => !this.HasDescriptionChanges && descrObs.Value != this.VersionInfo.Description);

      // Cancel and VersionInfo replacement map to false, and a diverging edit maps to true.
      Observable.Merge(cleanDescriptionObservable.Select(_ => false),
                       descriptionObservable.Select(_ => true))
                .SubscribeUISafe(
                  hasChanges =>
                    {
                      this.HasDescriptionChanges = hasChanges;
                    },
                  exceptionLogger);

      //handling UX feature
      Observable.Merge(this.SaveDescription, this.CancelChangeDescription).SubscribeUISafe(_ => Keyboard.ClearFocus(), exceptionLogger);
    }

    private void ShowVersionDescriptionValidationMessage()
    {
      this.cbp.ShowError(Properties.Resources.InvalidVersionDescription, false, false);
    }

    private void ShowUpdateVersionDescriptionError()
    {
      // Failures while offline show nothing here.
      if (this.internetConnectionAdapter.IsInternetConnected())
      {
        this.cbp.ShowError(Client.Common.Properties.Resources.ErrorMessageFor302And500HttpStatuses, true, false);
      }
    }

    /// <summary>
    /// Observable.Start runs the server update off the UI thread. A UserError handler that answers
    /// CancelOperation is registered for that call only. On success it returns an action that
    /// copies the description into VersionInfo, clears the change flag and runs
    /// UpdateVersionDescription when one is set. Any exception is replaced by an action that shows
    /// the update error.
    /// </summary>
    private IObservable<Action> UpdateVersionDescriptionObservable()
    {
      return Observable.Start(
                         () =>
                           {
                             using (UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation)))
                             {
                               this.adapter.UpdateVersionInfo(this.DocumentInfo.Id, this.VersionInfo.Number, this.Description, null).ThrowException();
                               return (Action) (() =>
                                 {
                                   this.VersionInfo.Description = this.Description;
                                   this.HasDescriptionChanges = false;
                                   if (this.UpdateVersionDescription != null)
                                   {
                                     this.UpdateVersionDescription.Execute(null);
                                   }
                                 });
                             }
                           }).Catch(Observable.Return((Action) this.ShowUpdateVersionDescriptionError));
    }
  }
}
