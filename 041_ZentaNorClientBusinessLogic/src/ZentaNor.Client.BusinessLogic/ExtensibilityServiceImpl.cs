/*
 * Wraps an extensibility provider so that every event subscription, unsubscription and method call
 * passes through one trace/log decorator before it is forwarded. Each member builds a
 * CallInformation record of itself and its arguments, calls OnEntry, forwards to the injected
 * provider, and then calls OnExit with the result, or null for void members. Exceptions from
 * OnEntry or from the forwarded call go to OnException, whose boolean answer decides whether they
 * are rethrown or swallowed; a swallowed exception still leads to OnExit. The decorator is a
 * single static, lazily created instance shared by all objects of this class, while the provider
 * is per instance and holds all event handlers.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// Holds no state besides the provider reference, so the actual work of every operation happens
    /// in IExtensibilityProvider; this class only adds the entry/exception/exit calls around it.
    /// </summary>
    public class ExtensibilityServiceImpl : IExtensibilityServiceImpl
    {
        /// <summary>
        /// Target of every forwarded call and the real owner of the event invocation lists; it is
        /// set once in the constructor and never replaced.
        /// </summary>
        private readonly IExtensibilityProvider extensibilityProvider;
        /// <summary>
        /// Static and lazy: the decorator is fetched from ExtensibilityFactory on the first member
        /// call of any instance, not at construction, and the same object then serves every
        /// instance. Lazy&lt;T&gt; in its default mode runs the factory once even under concurrent
        /// first calls, and caches the exception if the factory throws.
        /// </summary>
        private static readonly Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator =
           new Lazy<IExtensibilityTraceLogCallDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);


        public ExtensibilityServiceImpl(IExtensibilityProvider extensibilityProvider)
        {
            // The provider is not checked for null; a null one surfaces as a
            // NullReferenceException inside the first wrapped call, where it is passed to
            // OnException.
            this.extensibilityProvider = extensibilityProvider;
        }

        /// <summary>
        /// Handlers are attached to the provider's event, not stored here, so raising and
        /// invocation order are decided by the provider; removing a handler needs the same delegate
        /// that was added.
        /// </summary>
        public event SaveResultEventHandler SaveResultEvent
        {
            [IExtensibilityTraceLogCall]
            add
            {
                // Built before the try so the catch block can hand the same record to OnException.
                // In an accessor, MethodBase.GetCurrentMethod() yields the accessor method
                // (add_SaveResultEvent), not the event, so the decorator can tell subscription
                // from removal by that name.
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    // OnEntry is inside the try, so if it throws, the subscription below is
                    // skipped and the exception takes the same OnException route as a provider
                    // failure.
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.SaveResultEvent += value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    // A bare throw keeps the original stack trace. When OnException returns true
                    // the exception is dropped and execution falls through to OnExit as if the
                    // call had succeeded, even though the handler was then never attached.
                    if (!handled)
                        throw;
                }

                // Outside the try: it runs after success or after a handled exception, and
                // anything it throws reaches the caller without passing through OnException.
                // Accessors and void methods report null as their result.
                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }

            [IExtensibilityTraceLogCall]
            remove
            {
                // Same record shape as in the add accessor; here GetCurrentMethod names
                // remove_SaveResultEvent.
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    // The delegate goes to the provider unchanged, so the provider's event
                    // determines what happens when this delegate was never subscribed.
                    extensibilityProvider.SaveResultEvent -= value;

                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }
        }
        /// <summary>
        /// Same wrap-and-forward pattern as SaveResultEvent, with CheckInResultEvent on the
        /// provider as the target.
        /// </summary>
        public event CheckInResultEventHandler CheckInResultEvent
        {
            [IExtensibilityTraceLogCall]
            add
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    // A handled exception here leaves the handler unsubscribed while OnExit still
                    // runs normally.
                    extensibilityProvider.CheckInResultEvent += value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }

            [IExtensibilityTraceLogCall]
            remove
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.CheckInResultEvent -= value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }
        }
        /// <summary>
        /// Forwarded to the provider's CheckOutResultEvent; subscribers must match the
        /// ProcessDocumentEventHandler signature declared here.
        /// </summary>
        public event ProcessDocumentEventHandler CheckOutResultEvent
        {
            [IExtensibilityTraceLogCall]
            add
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.CheckOutResultEvent += value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }

            [IExtensibilityTraceLogCall]
            remove
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    // Removal goes to the same provider event that the add accessor above
                    // subscribed to.
                    extensibilityProvider.CheckOutResultEvent -= value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }
        }

        /// <summary>
        /// Subscriptions land on the provider's DownloadResultEvent; the wrapper adds only the
        /// decorator calls around the += and -=.
        /// </summary>
        public event DownloadResultEventHandler DownloadResultEvent
        {
            [IExtensibilityTraceLogCall]
            add
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.DownloadResultEvent += value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }

            [IExtensibilityTraceLogCall]
            remove
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.DownloadResultEvent -= value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }
        }

        /// <summary>
        /// Forwards to the provider's DocumentImportedEvent with the same entry/exception/exit
        /// sequence as the other events.
        /// </summary>
        public event DocumentImportedEventHandler DocumentImportedEvent
        {
            [IExtensibilityTraceLogCall]
            add
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.DocumentImportedEvent += value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }

            [IExtensibilityTraceLogCall]
            remove
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.DocumentImportedEvent -= value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }
        }

        /// <summary>
        /// Forwards to the provider's DocumentsImportFinishedEvent; the wrapper adds only the
        /// decorator calls around the += and -=.
        /// </summary>
        public event DocumentsImportFinishedEventHandler DocumentsImportFinishedEvent
        {
            [IExtensibilityTraceLogCall]
            add
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.DocumentsImportFinishedEvent += value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }

            [IExtensibilityTraceLogCall]
            remove
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.DocumentsImportFinishedEvent -= value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }
        }

        /// <summary>
        /// Forwards to the provider's EditProfileResultEvent, following the same pattern as the
        /// other events.
        /// </summary>
        public event EditProfileEventHandler EditProfileResultEvent
        {
            [IExtensibilityTraceLogCall]
            add
            {
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.EditProfileResultEvent += value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }
            remove
            {
                // The decorator calls written in this body give this accessor the same entry,
                // exception and exit sequence as the other remove accessors.
                var methodCallInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                    extensibilityProvider.EditProfileResultEvent -= value;
                }

                catch (Exception e)
                {
                    var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                    if (!handled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
            }
        }

        /// <summary>
        /// filePath is passed through untouched, so the value recorded in MethodArguments is the
        /// same reference the provider receives.
        /// </summary>
        [IExtensibilityTraceLogCall]
        public void Checkin(string filePath)
        {
            var methodCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { filePath }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                extensibilityProvider.Checkin(filePath);
            }

            catch (Exception e)
            {
                var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                if (!handled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
        }


        /// <summary>
        /// version is typed as object and defaults to null, so callers may omit it; addToRecents
        /// defaults to true.
        /// </summary>
        [IExtensibilityTraceLogCall]
        public void Checkout(string id, object version = null, bool addToRecents = true)
        {
            // MethodArguments records the raw version object as received, not the converted value
            // that reaches the provider.
            var methodCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { id, version, addToRecents }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                // The conversion runs after OnEntry and inside the try, so an exception from
                // ComDataHelper.CheckVersion is passed to OnException and the provider is not
                // called.
                var nullableVersion = ComDataHelper.CheckVersion(version);
                extensibilityProvider.Checkout(id, nullableVersion, addToRecents);
            }

            catch (Exception e)
            {
                var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                if (!handled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
        }

        /// <summary>
        /// virtual: an override replaces this whole wrapper, so it must call the base method to
        /// keep both the decorator calls and the forwarding to the provider.
        /// </summary>
        [IExtensibilityTraceLogCall]
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            var methodCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { context }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                extensibilityProvider.SetAuthorizationContext(context);
            }

            catch (Exception e)
            {
                var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                if (!handled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
        }

        [IExtensibilityTraceLogCall]
        public void Save(string fullFilePath, bool addToRecents = true, bool raiseEvent = true)
        {
            var methodCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fullFilePath, addToRecents, raiseEvent }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                extensibilityProvider.Save(fullFilePath, addToRecents, raiseEvent);
            }

            catch (Exception e)
            {
                var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                if (!handled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
        }

        [IExtensibilityTraceLogCall]
        public IDocumentInfo GetLocalDocumentInfo(string fullFileName)
        {
            // Starts as default (null) so the method still has something to return when
            // OnException swallows an exception; a handled provider failure therefore makes this
            // return null and OnExit receives null.
            IDocumentInfo returnValue = default;
            var methodCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fullFileName }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                returnValue = extensibilityProvider.GetLocalDocumentInfo(fullFileName);
            }

            catch (Exception e)
            {
                var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                if (!handled)
                    throw;
            }

            // OnExit receives the actual result before it is returned, so the decorator sees
            // exactly what the caller gets.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, returnValue);
            return returnValue;
        }

        /// <summary>
        /// Same version handling as Checkout: the object version is converted by
        /// ComDataHelper.CheckVersion after OnEntry, so conversion errors reach OnException before
        /// the provider is called.
        /// </summary>
        [IExtensibilityTraceLogCall]
        public void Download(string localFolderPath, string docID, object version = null, bool addToRecents = true)
        {
            var methodCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { localFolderPath, docID, version, addToRecents }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                var nullableVersion = ComDataHelper.CheckVersion(version);
                extensibilityProvider.Download(localFolderPath, docID, nullableVersion, addToRecents);
            }

            catch (Exception e)
            {
                var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                if (!handled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
        }

        [IExtensibilityTraceLogCall]
        public void Import(IImportDocumentsRequestCollection importRequests)
        {
            var methodCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { importRequests }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                extensibilityProvider.Import(importRequests);
            }

            catch (Exception e)
            {
                var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                if (!handled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
        }

        [IExtensibilityTraceLogCall]
        public ISaveResult CheckSaveResult()
        {
            // Same null-on-handled-exception behaviour as GetLocalDocumentInfo: if OnException
            // returns true, the caller gets null.
            ISaveResult returnValue = default;
            var methodCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                returnValue = extensibilityProvider.CheckSaveResult();
            }

            catch (Exception e)
            {
                var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                if (!handled)
                    throw;
            }

            // The decorator sees the provider's result, or null after a swallowed exception,
            // before it is returned.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, returnValue);
            return returnValue;
        }

        [IExtensibilityTraceLogCall]
        public void EditProfile(string docID, IProfileAttributesCollection attributes)
        {
            var methodCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { docID, attributes }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodCallInformation);
                extensibilityProvider.EditProfile(docID, attributes);
            }

            catch (Exception e)
            {
                var handled = IExtensibilityTraceLogCallDecorator.Value.OnException(methodCallInformation, e);
                if (!handled)
                    throw;
            }

            // The exit record for this void call carries null as its result, whether the call
            // succeeded or failed with a handled exception.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(methodCallInformation, null);
        }
    }
}
