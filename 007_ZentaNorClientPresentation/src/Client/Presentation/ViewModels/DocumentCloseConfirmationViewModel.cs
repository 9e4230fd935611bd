/*
 * Backs a confirmation shown when a document closes. SaveCommand records the user's choice in
 * Model and closes the dialog, and LinkCommand shows the backup folder in Explorer. Model must be
 * set before Title or Message is read.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public class DocumentCloseConfirmationViewModel : DialogReactiveObject
  {
    public DocumentCloseConfirmationViewModel(IExceptionLogger exceptionLogger, IProcessesHelper processHelper)
    {
      SaveCommand = ReactiveCommand.Create();
      SaveCommand.SubscribeSafe(OnClose, exceptionLogger);

      LinkCommand = ReactiveCommand.Create();
      LinkCommand.SubscribeSafe(_ => GoToBackupLocation(processHelper), exceptionLogger);
    }

    /// <summary>
    /// Reuses an open Explorer window on BackupFolder when one can be activated; only otherwise is
    /// a new explorer.exe started.
    /// </summary>
    private void GoToBackupLocation(IProcessesHelper processHelper)
    {
      if (!ExplorerWindowHelper.TryActivateWindow(BackupFolder))
      {
        processHelper.StartProcess("explorer.exe", BackupFolder);
      }
    }

    private void OnClose(object o)
    {
      // The command parameter must be a boxed bool; any other value fails the cast before the
      // dialog closes.
      Model.SaveChanges = (bool)o;
      CloseDialogCommand.Execute(true);
    }

    public DocumentCloseConfirmationModel Model { get; set; }

    public string Title => Model.Title;

    public string Message => Model.Message;

    public IReactiveCommand<object> SaveCommand { get; private set; }

    public IReactiveCommand<object> LinkCommand { get; private set; }

    public string BackupFolder { get; set; }
  }
}
