/*
 * Backs a login prompt. LoginCommand shows the login on a separate task and then runs
 * LoginProcessFinishedCommand, while CanLogin follows internet connectivity: it is read once from
 * the adapter at construction and is then updated by connection-state messages from the event
 * stream. DefaultBrowserLoginResult only holds the outcome of an authorization: the response, an
 * error flag and the exception.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using ZentaNor.Authorization.PKCE.Models;
using ZentaNor.Authorization.PKCE.Models.PkceResponseModels;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.Login
{
    public class LoginOperationViewModel : ViewModelReactiveObject
    {
        private bool canLogin;
        
        public LoginOperationViewModel(ILoginProvider loginProvider,
                                       IEventStream eventStream,
                                       ITaskFactoryHelper taskFactoryHelper,
                                       IExceptionLogger exceptionLogger,
                                       IInternetConnectionAdapter internetConnectionAdapter)
        {
            // The initial state is read once; later changes arrive only through the event stream
            // subscription below.
            CanLogin = internetConnectionAdapter.IsInternetConnected();
            LoginCommand = ReactiveCommand.Create()
                                          .OnExecuteCompletedSafe(_ =>
                                                                  {
                                                                      // The login runs through taskFactoryHelper, so
                                                                      // command execution returns without waiting for it;
                                                                      // LoginProcessFinishedCommand runs after ShowLogin
                                                                      // returns, and only if it has been assigned by then.
                                                                      taskFactoryHelper.StartNew(() =>
                                                                                                 {
                                                                                                     loginProvider.ShowLogin(default(IntPtr?),
                                                                                                                             false,
                                                                                                                             true);
                                                                                                     LoginProcessFinishedCommand
                                                                                                         ?.Execute(null);
                                                                                                 });
                                                                  },
                                                                  exceptionLogger);
            
            // Each connection message overwrites CanLogin; the subscription is disposed together
            // with this view model.
            eventStream.Of<SystemInternetConnectionStateChangedMessage>()
                       .SubscribeUISafe(connectionStateMessage => CanLogin = connectionStateMessage.IsInternetConnected,
                                        exceptionLogger)
                       .DisposeWith(this);
        }

        public IReactiveCommand<object> LoginCommand { get; set; }
        
        public IReactiveCommand<object> LoginProcessFinishedCommand { get; set; }

        public bool CanLogin
        {
            get => canLogin;
            // Private, so only the connection tracking in the constructor changes this value.
            private set => this.RaiseAndSetIfChanged(ref canLogin, value);
        }
    }

    /// <summary>
    /// Plain holder for an authorization outcome; HasError and Error are set independently of
    /// AuthorizationResponse.
    /// </summary>
    public class DefaultBrowserLoginResult
    {
        public AuthorizationResponse AuthorizationResponse { get; set; }
        
        public bool HasError { get; set; }
        
        public Exception Error { get; set; }
    }
}
