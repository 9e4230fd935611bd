/*
 * Extends the extensibility service with document new-version uploads and their completion events.
 * Proxies two to five go to the base class, and the new members forward only to the sixth proxy.
 * Every member is wrapped in a shared trace decorator. The decorator gets entry, exception and
 * exit records, and it decides whether a failure is rethrown or absorbed. An upload started with
 * UploadDocumentsNewVersion can be followed through two forwarded events or polled with
 * CheckDocumentsNewVersionUploadResult.
 */
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Reflection;
using ZentaNor.Decorators.Contract;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// Inherits every earlier extensibility member from the base class and adds only the members
    /// that use the sixth proxy.
    /// </summary>
    public class ExtensibilityServiceImpl6 : ExtensibilityServiceImpl5, IExtensibilityServiceImpl6
    {
        /// <summary>
        /// Receives all upload calls and holds the subscribers of both upload-finished events.
        /// </summary>
        private readonly IExtensibilityServiceProxy6 extensibilityServiceProxy6;
        private IDocumentsNewVersionUploadFinishedResult documentsNewVersionUploadFinishedResult;

        /// <summary>
        /// The extensibility provider and proxies two to five are passed unchanged to the base
        /// constructor. Only the sixth proxy is kept here.
        /// </summary>
        public ExtensibilityServiceImpl6(
            Client.Common.Contracts.Interfaces.IExtensibilityProvider extensibilityProvider,
            IExtensibilityServiceProxy2 extensibilityServiceProxy2,
            IExtensibilityServiceProxy3 extensibilityServiceProxy3,
            IExtensibilityServiceProxy4 extensibilityServiceProxy4,
            IExtensibilityServiceProxy5 extensibilityServiceProxy5,
            IExtensibilityServiceProxy6 extensibilityServiceProxy6
        ) : base(
            extensibilityProvider,
            extensibilityServiceProxy2,
            extensibilityServiceProxy3,
            extensibilityServiceProxy4,
            extensibilityServiceProxy5)
        {
            this.extensibilityServiceProxy6 = extensibilityServiceProxy6;
        }

        /// <summary>
        /// One instance per process for this class, created on first access through
        /// ExtensibilityFactory. Lazy's default mode makes sure only one thread runs the lookup.
        /// </summary>
        private static readonly Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new Lazy<IExtensibilityTraceLogCallDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);

        /// <summary>
        /// The base chain is set first and the sixth proxy afterwards. An exception from the base
        /// leaves the sixth proxy without the new context, even if OnException absorbs it.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { context };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                base.SetAuthorizationContext(context);
                extensibilityServiceProxy6.SetAuthorizationContext(context);
            }
            catch (Exception ex)
            {
                // A false return rethrows the original exception and skips OnExit. A true return
                // absorbs it and lets OnExit run.
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            // Reached only after success or after an absorbed exception.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// The handler is attached to and detached from the sixth proxy's single-document event.
        /// This class keeps no handler list of its own.
        /// </summary>
        public event DocumentNewVersionUploadFinishedHandler DocumentNewVersionUploadFinishedEvent
        {
            add
            {
                CallInformation callInformation = new CallInformation();
                callInformation.Instance = this;
                callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
                callInformation.MethodArguments = new object[] { value };
                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                    extensibilityServiceProxy6.DocumentNewVersionUploadFinishedEvent += value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                        throw;
                }
                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
            remove
            {
                CallInformation callInformation = new CallInformation();
                callInformation.Instance = this;
                callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
                callInformation.MethodArguments = new object[] { value };
                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                    extensibilityServiceProxy6.DocumentNewVersionUploadFinishedEvent -= value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                        throw;
                }
                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
        }

        public IDocumentsNewVersionUploadFinishedResult CheckDocumentsNewVersionUploadResult()
        {
            // Remains null when the proxy call fails and OnException absorbs the error. A null
            // return can therefore mean the call failed.
            IDocumentsNewVersionUploadFinishedResult result = default;
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                result = extensibilityServiceProxy6.CheckDocumentsNewVersionUploadResult();
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            // The decorator sees the same value, possibly null, that the caller receives.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Forwards to the sixth proxy's multi-document event, which is separate from the
        /// single-document event above. A handler must subscribe to each event it needs.
        /// </summary>
        public event DocumentsNewVersionUploadFinishedHandler DocumentsNewVersionUploadFinishedEvent
        {
            add
            {
                CallInformation callInformation = new CallInformation();
                callInformation.Instance = this;
                callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
                callInformation.MethodArguments = new object[] { value };
                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                    extensibilityServiceProxy6.DocumentsNewVersionUploadFinishedEvent += value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                        throw;
                }
                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
            remove
            {
                CallInformation callInformation = new CallInformation();
                callInformation.Instance = this;
                callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
                callInformation.MethodArguments = new object[] { value };
                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                    extensibilityServiceProxy6.DocumentsNewVersionUploadFinishedEvent -= value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                        throw;
                }
                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
        }

        /// <summary>
        /// Both arguments go to the sixth proxy unchanged. Any check on uploadDto and the meaning
        /// of raiseEvent are left to the proxy.
        /// </summary>
        public void UploadDocumentsNewVersion(IDocumentsNewVersionUploadDto uploadDto, bool raiseEvent = true)
        {
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            // Both arguments are recorded in call order so the decorator can log them.
            callInformation.MethodArguments = new object[] { uploadDto, raiseEvent };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                extensibilityServiceProxy6.UploadDocumentsNewVersion(uploadDto, raiseEvent);
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
    }
}
