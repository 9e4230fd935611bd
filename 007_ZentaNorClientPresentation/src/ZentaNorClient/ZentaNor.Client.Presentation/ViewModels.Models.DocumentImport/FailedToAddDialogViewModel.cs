/*
 * Lets a dialog copy the paths of failed files to the clipboard, either one path or all of them at
 * once. The constructor wires two commands to private handlers. Each handler pushes exactly one
 * CopyPathResultMessage onto the event stream, with IsSuccessful true only when SetText returned
 * without throwing. The class never adds to FailedPaths; Copy All reads whatever the list holds at
 * the moment it runs.
 */
namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using ZentaNor.Client.Common.Contracts.Interfaces;
  using ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport;
  using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
  using ZentaNor.Client.Common.Extensions;
  using ZentaNor.Client.Common.Infrastructure;
  using ReactiveUI;

  /// <summary>
  ///   Represent a view model for the Failed to Add dialog.
  /// </summary>
  public class FailedToAddDialogViewModel : DialogReactiveObject
  {
    private readonly IExceptionLogger exceptionLogger;
    private readonly IClipboardWrapper clipboardWrapper;
    private readonly IEventStream eventStream;

    public List<string> FailedPaths { get; } = new List<string>();

    public FailedToAddDialogViewModel(IExceptionLogger exceptionLogger, IClipboardWrapper clipboardWrapper, IEventStream eventStream)
    {
      this.exceptionLogger = exceptionLogger;
      this.clipboardWrapper = clipboardWrapper;
      this.eventStream = eventStream;
      this.CopyAllCommand = ReactiveCommand.Create();
      // SubscribeSafe is given the exception logger, and DisposeWith ties the subscription to this
      // view model.
      this.CopyAllCommand.SubscribeSafe(_ => this.OnCopyAll(), this.exceptionLogger).DisposeWith(this);
      this.CopyPathCommand = ReactiveCommand.Create();
      // The command parameter is cast with "as", so a non-string parameter becomes null and ends
      // in a failure message rather than an exception.
      this.CopyPathCommand.SubscribeSafe(path => this.OnCopyPath(path as string), this.exceptionLogger).DisposeWith(this);
    }

    public IReactiveCommand<object> CopyAllCommand { get; }

    public IReactiveCommand<object> CopyPathCommand { get; }

    private void OnCopyPath(string path)
    {
      if (!string.IsNullOrEmpty(path))
      {
        try
        {
          this.clipboardWrapper.SetText(path);
          this.eventStream.Push(new CopyPathResultMessage() { IsSuccessful = true });
          // Returning here keeps the failure message below from also being pushed after a
          // successful copy.
          return;
        }
        catch (Exception ex)
        {
          // After logging, control falls through so the dialog still gets a failure result.
          this.exceptionLogger.Log(ex, true);
        }
      }

      // Reached for a null or empty path as well as after a clipboard exception.
      this.eventStream.Push(new CopyPathResultMessage() { IsSuccessful = false });
    }

    private void OnCopyAll()
    {
      // Empty and null entries are dropped first, so ["a", "", "b"] is copied as "a" and "b"
      // joined by Environment.NewLine.
      var paths = this.FailedPaths.Where(path => !string.IsNullOrEmpty(path)).ToList();
      // When no usable path remains, nothing is copied and a failure is reported.
      if (paths.Any())
      {
        try
        {
          this.clipboardWrapper.SetText(string.Join(Environment.NewLine, paths));
          this.eventStream.Push(new CopyPathResultMessage() { IsSuccessful = true });
          return;
        }
        catch (Exception ex)
        {
          this.exceptionLogger.Log(ex, true);
        }
      }

      this.eventStream.Push(new CopyPathResultMessage() { IsSuccessful = false });
    }
  }
}
