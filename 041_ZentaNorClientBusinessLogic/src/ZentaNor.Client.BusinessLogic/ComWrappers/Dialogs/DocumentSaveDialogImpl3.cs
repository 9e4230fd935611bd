/*
 * Extends DocumentSaveDialogImpl2 with a third save-dialog proxy. It passes the authorization
 * context to the base and to the new proxy, and adds a synchronous save dialog that returns its
 * result directly. Both members are traced: a CallInformation record goes to OnEntry before the
 * work, exceptions go to OnException, which may rethrow or swallow them, and OnExit gets the
 * result when nothing escapes.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Models.COM;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.BusinessLogic
{
    /// <inheritdoc cref="IDocumentSaveDialogImpl3" />
    public class DocumentSaveDialogImpl3 : DocumentSaveDialogImpl2, IDocumentSaveDialogImpl3
    {
        /// <summary>
        /// Only this proxy serves ShowSaveDialogSynchronously. The other two proxies go to the base
        /// constructor.
        /// </summary>
        private readonly IDocumentSaveDialogProxy3 documentSaveDialogProxy3;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentSaveDialogImpl3"/> class.
        /// </summary>
        /// <param name="documentSaveDialogProxy">The document Save Dialog proxy.</param>
        /// <param name="documentSaveDialogProxy2">The document Save Dialog proxy2.</param>
        /// <param name="documentSaveDialogProxy3">The document Save Dialog proxy3.</param>
        public DocumentSaveDialogImpl3(IDocumentSaveDialogProxy documentSaveDialogProxy, IDocumentSaveDialogProxy2 documentSaveDialogProxy2, IDocumentSaveDialogProxy3 documentSaveDialogProxy3)
            : base(documentSaveDialogProxy, documentSaveDialogProxy2)
        {
            this.documentSaveDialogProxy3 = documentSaveDialogProxy3;
        }

        /// <inheritdoc />
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { context }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                // The base runs first, then the third proxy. An exception from the base skips the
                // next line, and if OnException swallows it, the method returns without the third
                // proxy receiving the context.
                base.SetAuthorizationContext(context);
                this.documentSaveDialogProxy3.SetAuthorizationContext(context);
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <inheritdoc />
        public ISaveResult ShowSaveDialogSynchronously(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null, string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true, string versionDescription = "", bool showAllFiles = false, object parentWindowHandle = null, bool showBrowseLocal = false)
        {
            ISaveResult result = default(ISaveResult);

            // MethodArguments holds all twelve parameters in declaration order, including the raw
            // parentWindowHandle, so traces show what the caller passed.
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, versionDescription, showAllFiles, parentWindowHandle, showBrowseLocal }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                // The handle is checked inside the try, so a failure here is also offered to
                // OnException.
                var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

                // With the defaults, makeOfficial is true, versionDescription is empty, and
                // showAllFiles and showBrowseLocal are false. All of them reach the proxy as
                // given, with parentHandle in place of the raw handle.
                result = this.documentSaveDialogProxy3.ShowSaveDialogSynchronously(fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, versionDescription, showAllFiles, parentHandle, showBrowseLocal);
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            // If OnException swallowed an exception, result is still null here, and OnExit and the
            // caller both receive that null.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Separate from any decorator field in the base classes, and created on first use by this
        /// class.
        /// </summary>
        static System.Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new System.Lazy<IExtensibilityTraceLogCallDecorator>(DecoratorFactories.ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);
    }
}
