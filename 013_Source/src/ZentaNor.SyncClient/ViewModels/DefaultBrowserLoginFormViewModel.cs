/*
 * Runs a dialog where the user signs in through the system browser, then passes the returned
 * tokens to the authentication adapter. Executing OpenLoginUrlCommand sets the busy flags and
 * calls OpenLoginUrl, which runs AuthorizationProvider.BeginSignInSequenceAsync on a background
 * thread under a cancellation token that expires after five minutes. Switch forwards only the
 * newest attempt to ProcessLoginResult, which shows an error, signs the user in, or reports an
 * existing sign-in and closes. The cancellationTokenSource field is shared by OpenLoginUrl,
 * CancelCommand and OnClosingCommand, so cancelling or closing the dialog stops a pending browser
 * wait. ViewLoaded can start the sign-in automatically, and ViewUnloaded saves that preference.
 */
using ZentaNor.Authorization.PKCE;
using ZentaNor.Authorization.PKCE.Models.PkceRequestModels;
using ZentaNor.Authorization.PKCE.Models.PkceResponseModels;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Concurrency;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;

namespace ZentaNor.SyncClient.ViewModels
{
  public class DefaultBrowserLoginFormViewModel : DialogReactiveObject
  {
    private readonly IExceptionLogger exceptionLogger;

    private readonly ICustomAuthenticationAdapter authenticationAdapter;

    private readonly IEventStream globalEvents;

    private readonly ICustomLoginSettings loginSettings;

    private readonly ClientOptions clientOptions;

    private string title;

    private bool isLoginInProcess;

    private bool showAuthenticationError;

    /// <summary>
    /// Replaced on every sign-in attempt. It is null until the first attempt, which is why the
    /// cancel handlers use null-conditional calls.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource;

    private bool isActivated;

    /// <summary>
    /// Cleared while the browser is in use, and set again when a result or an error arrives.
    /// </summary>
    private bool topmost;

    private bool openBrowserAutomatically;

    public IReactiveCommand CancelCommand { get; set; }

    public IReactiveCommand OnClosingCommand { get; set; }

    public ReactiveCommand<object> OpenLoginUrlCommand { get; set; }

    public IReactiveCommand<object> ViewLoaded { get; private set; }

    public IReactiveCommand<object> ViewUnloaded { get; private set; }

    public string Title
    {
      get => title;
      set => this.RaiseAndSetIfChanged(ref title, value);
    }

    public bool IsLoginInProcess
    {
      get => isLoginInProcess;
      set => this.RaiseAndSetIfChanged(ref isLoginInProcess, value);
    }

    public bool ShowAuthenticationError
    {
      get => showAuthenticationError;
      set => this.RaiseAndSetIfChanged(ref showAuthenticationError, value);
    }

    public bool Topmost
    {
      get => topmost;
      set => this.RaiseAndSetIfChanged(ref topmost, value);
    }

    public bool OpenBrowserAutomatically
    {
      get => openBrowserAutomatically;
      set => this.RaiseAndSetIfChanged(ref openBrowserAutomatically, value);
    }

    public bool IsActivated
    {
      get => isActivated;
      set => this.RaiseAndSetIfChanged(ref isActivated, value);
    }

    public DefaultBrowserLoginFormViewModel(IExceptionLogger exceptionLogger, ICustomAuthenticationAdapter adapter, IEventStream globalEvents,
      ICustomLoginSettings loginSettings)
    {
      this.exceptionLogger = exceptionLogger;
      authenticationAdapter = adapter;
      this.globalEvents = globalEvents;
      this.loginSettings = loginSettings;
      // Loaded from settings here. ViewUnloaded writes it back, so the user's choice carries over
      // to the next dialog.
      OpenBrowserAutomatically = loginSettings.OpenBrowserAutomatically;
      Topmost = true;
      CancelCommand = ReactiveCommandHelper.CreateSyncCommand(_ =>
      {
        cancellationTokenSource?.Cancel();
        CloseDialogCommand.Execute(false);
      });
      // Only cancels the pending sign-in, because the window is already closing.
      OnClosingCommand = ReactiveCommandHelper.CreateSyncCommand(_ => { cancellationTokenSource?.Cancel(); });
      // Refers to OpenLoginUrlCommand, which is assigned further down in this constructor. The
      // lambda runs only when the view loads, after construction has finished, so the field is set
      // by then.
      ViewLoaded = ReactiveCommandHelper.CreateSyncCommand(_ =>
      {
        if (OpenBrowserAutomatically)
        {
          OpenLoginUrlCommand.Execute(null);
        }
      });
      ViewUnloaded = ReactiveCommandHelper.CreateSyncCommand(_ =>
      {
        loginSettings.OpenBrowserAutomatically = OpenBrowserAutomatically;
        loginSettings.Save();
      });
      // The cast picks the overload that takes a can-execute observable, and null passes none.
      OpenLoginUrlCommand = ReactiveUI.ReactiveCommand.Create((IObservable<bool>)null);
      // Switch drops the result of an earlier attempt if the command runs again first.
      // OpenLoginUrl also cancels that earlier token.
      OpenLoginUrlCommand.Do(_ =>
        {
          ShowAuthenticationError = false;
          IsLoginInProcess = true;
          Topmost = false;
        }).Select(_ => OpenLoginUrl()).Switch().SubscribeUISafe(ProcessLoginResult, exceptionLogger);
      // Read once, so every attempt made through this dialog uses the same client options.
      clientOptions = authenticationAdapter.GetAuthenticationConfiguration().ClientOptions;
    }

    private IObservable<DefaultBrowserLoginResult> OpenLoginUrl()
    {
      // Cancels and disposes the previous source before creating a new one, so an older attempt
      // stops waiting. The new token cancels itself after five minutes.
      cancellationTokenSource?.Cancel();
      cancellationTokenSource?.Dispose();
      cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromMinutes(5.0));
      ShowAuthenticationError = false;
      IsLoginInProcess = true;
      Topmost = false;
      IsActivated = false;
      // Observable.Start runs the blocking GetResult on a background scheduler, not on the calling
      // thread. Exceptions are caught and stored in the result, so the observable never faults; a
      // fault would end the Switch subscription, and later command executions would then go
      // unprocessed.
      return Observable.Start(() =>
      {
        var result = new DefaultBrowserLoginResult();

        try
        {
          result.AuthorizationResponse = AuthorizationProvider.BeginSignInSequenceAsync(clientOptions, cancellationTokenSource.Token)
            .ConfigureAwait(continueOnCapturedContext: false)
            .GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
          Topmost = true;
          result.HasError = true;
          result.Error = e;
          exceptionLogger.Log(e);
        }

        return result;
      });
    }

    /// <summary>
    /// Handles three cases: a failed attempt, a new sign-in, or a user who is already signed in.
    /// </summary>
    private void ProcessLoginResult(DefaultBrowserLoginResult result)
    {
      exceptionLogger.Process(() =>
      {
        Topmost = true;
        IsActivated = true;

        if (result.HasError)
        {
          ShowAuthenticationError = true;
          IsLoginInProcess = false;
        }
        else if (string.IsNullOrEmpty(authenticationAdapter.GetAuthenticatedUserName()))
        {
          // Reached only when no user name is stored yet. If Authenticate returns false, the error
          // is shown and the dialog stays open so the user can try again.
          if (!authenticationAdapter.Authenticate(ToNdTokens(result.AuthorizationResponse.TokensModel)))
          {
            ShowAuthenticationError = true;
            IsLoginInProcess = false;
            return;
          }

          // The dialog closes with true before LoginMessage is pushed. The already-logged-in
          // branch pushes its message first and then closes.
          CloseDialogCommand.Execute(true);
          globalEvents.Push(new LoginMessage());
        }
        else
        {
          globalEvents.Push(new AlreadyLoggedInMessage());
          CloseDialogCommand.Execute(true);
        }
      }, () =>
      {
        // The second delegate closes the dialog with false.
        CloseDialogCommand.Execute(false);
      });
    }

    /// <summary>
    /// Copies the four token fields into the REST DTO that Authenticate accepts.
    /// </summary>
    private NdRefreshTokenResponse ToNdTokens(TokensModel tokensModel)
    {
      return new NdRefreshTokenResponse
      {
        AccessToken = tokensModel.AccessToken,
        ExpiresIn = tokensModel.ExpiresIn,
        RefreshToken = tokensModel.RefreshToken,
        TokenType = tokensModel.TokenType
      };
    }
  }
}
