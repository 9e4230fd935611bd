/*
 * Bridges a duplex WCF notification channel to the in-process event stream. Subscribe builds a
 * NotificationServiceClient with this object as the callback instance, points it at the named pipe
 * URI from the environment helper and registers for document info updates. When the channel
 * faults, the client is aborted and dropped, and while canReconnect is set a long-running task
 * waits and then subscribes again. Unsubscribe clears that flag, waits for any pending reconnect
 * task and closes the client. The remaining public methods republish messages on GlobalEvents, and
 * every method except the constructor runs its body between the trace decorator's entry, exception
 * and exit hooks.
 */
using System;
using System.ServiceModel;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.NotificationService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.AddIn.Dal
{
    public class NotificationAdapter : INotificationAdapter, INotificationServiceCallback
    {
        /// <summary>
        /// Milliseconds Reconnect sleeps after a fault before it calls Subscribe again, so each
        /// fault leads to at most one attempt no sooner than two seconds later.
        /// </summary>
        private const int RECONNECT_DELAY = 2000;
        /// <summary>
        /// Created on first use by the default factory and shared by all instances of this class.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        private readonly IExceptionLogger exceptionLogger;
        private readonly IEnvironmentHelper environmentHelper;
        private NotificationServiceClient client;
        private System.Threading.Tasks.Task reconnectTask;
        /// <summary>
        /// Volatile because Reconnect reads it on a background task while Unsubscribe clears it on
        /// the caller's thread; Subscribe sets it to true.
        /// </summary>
        private volatile bool canReconnect;
        /// <summary>
        /// Null until the first LoginStatusChanged call, so the first report always pushes a login
        /// or logout message.
        /// </summary>
        private bool? currentLoginState;

        public NotificationAdapter(IExceptionLogger exceptionLogger, IEventStream globalEvents, IEnvironmentHelper environmentHelper)
        {
            this.exceptionLogger = exceptionLogger;
            this.environmentHelper = environmentHelper;
            GlobalEvents = globalEvents;
        }

        /// <summary>
        /// Handler for the duplex channel's Faulted event, attached in Subscribe; it runs on
        /// whichever thread raises the fault.
        /// </summary>
        private void InstanceContextOnFaulted(object sender, EventArgs eventArgs)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new[] { sender, eventArgs }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // A faulted channel cannot be closed gracefully, so Abort releases it; a channel
                // in any other state is only dropped.
                if (client.State == CommunicationState.Faulted)
                {
                    client.Abort();
                }

                // A null client is what Reconnect checks to decide that a new subscription is
                // still needed.
                client = null;

                if (canReconnect)
                {
                    // LongRunning because Reconnect blocks its thread with Sleep; the task is
                    // stored so Unsubscribe can wait for it.
                    reconnectTask = System.Threading.Tasks.Task.Factory.StartNew(Reconnect, System.Threading.Tasks.TaskCreationOptions.LongRunning);
                }
            }
            catch (Exception callTargetMethodException)
            {
                // If the decorator reports the exception as handled, it is swallowed and OnExit
                // still runs; otherwise it is rethrown and OnExit is skipped.
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private void Reconnect()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                System.Threading.Thread.Sleep(RECONNECT_DELAY);
                // Rechecked after the delay: if Unsubscribe cleared canReconnect or a client was
                // created meanwhile, nothing happens.
                if (client == null && canReconnect)
                {
                    Subscribe();
                }
            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void Subscribe()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // Passing this object as the InstanceContext makes it the receiver of the
                // service's callback calls.
                var instanceContext = new InstanceContext(this);
                client = new NotificationServiceClient(instanceContext);

                var uri = environmentHelper.NotificationNamedPipeUri;
                client.Endpoint.Address = new EndpointAddress(uri);
                // Attached before the subscription call so that a fault during that call also
                // reaches InstanceContextOnFaulted.
                client.InnerDuplexChannel.Faulted += InstanceContextOnFaulted;

                // Set before the call so that a fault raised by it leads to a reconnect attempt.
                canReconnect = true;

                try
                {
                    // Failures here are logged and not rethrown, so Subscribe returns normally
                    // even when the service cannot be reached; the second argument to Log is false
                    // only for EndpointNotFoundException.
                    client.SubscribeDocumentInfoUpdate();
                }
                catch (Exception ex)
                {
                    exceptionLogger.Log(ex, !(ex is EndpointNotFoundException), false);
                }

            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void Unsubscribe()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Cleared first so that a sleeping Reconnect task, or a fault raised while
                // closing, does not start a new subscription.
                canReconnect = false;

                if (reconnectTask != null)
                {
                    // Blocks until the pending Reconnect finishes, which takes about
                    // RECONNECT_DELAY milliseconds if it is still sleeping.
                    reconnectTask.Wait();
                    reconnectTask = null;
                }

                if (client != null)
                {
                    client.Close();
                    client = null;
                }

            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public IEventStream GlobalEvents { get; set; }

        /// <summary>
        /// Returns the message's Handled flag as it stands after Push, so it is true only if a
        /// subscriber sets Handled while Push runs; with no such subscriber it returns false.
        /// </summary>
        public bool MoveTo(string localFileName, string newFileName)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { localFileName, newFileName }
            };
            bool retObject = default(bool);
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                var moveToDocument = new MoveDocumentMessage
                {
                    Handled = false,
                    LocalFileName = localFileName,
                    NewFileName = newFileName
                };
                GlobalEvents.Push(moveToDocument);

                retObject = moveToDocument.Handled;
            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, retObject);
            return retObject;
        }

        public void LoginStatusChanged(bool loginState)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { loginState }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Example: calls with true, true, false push a login message, nothing, then a
                // logout message, and the state is stored only when it changes.
                if (currentLoginState == null || currentLoginState != loginState)
                {
                    if (loginState)
                    {
                        GlobalEvents.Push(new LoginMessage());
                    }
                    else
                    {
                        GlobalEvents.Push(new LogoutMessage(null));
                    }

                    currentLoginState = loginState;
                }

                // Pushed on every call, even when the login state did not change.
                GlobalEvents.Push(new LoginStatusChangedMessage());
            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void DocumentUploaded(DocumentUploadedMessage message)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { message }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The callback message is forwarded unchanged; the two methods below do the same
                // for their message types.
                GlobalEvents.Push(message);
            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void OfflineModeChanged(OfflineModeChangedMessage message)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { message }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                GlobalEvents.Push(message);
            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void InternetConnectionStateChanged(SystemInternetConnectionStateChangedMessage message)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { message }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                GlobalEvents.Push(message);
            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
    }
}
