/*
 * Acts as the Word ribbon's callback object: it supplies the ribbon XML, caption texts, visibility
 * and enabled states, and the handlers for the compare, save-as-attachment and Word 97-2003 save
 * commands, mostly by delegating to the AddIn property and Globals.ThisAddIn. Every method puts
 * its body inside the same trace pattern: it builds a CallInformation, calls OnEntry, sends any
 * exception to OnException (rethrowing only when that returns false), and then calls OnExit. AddIn
 * must be assigned before the ribbon queries these callbacks, and GlobalEvents before
 * SubscribeEvents is called. The compare controls share one tri-state, AddIn.ShowCompareDocuments:
 * null shows the group and the loading label, true shows the group and the button, and false hides
 * all three.
 */
using DecoratorAddin.Decorators;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Services;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using C = ZentaNor.Client;
using ResDe = ZentaNor.Client.WordAddIn.Properties.Resources;

namespace ZentaNor.Client.WordAddIn
{

    [ComVisible(true)]
    public class Ribbon : DocumentApplicationRibbonBase
    {
        /// <summary>
        /// Control identifiers used as keys in the label, screentip and supertip maps filled in
        /// InitializeRibbonCaptionsMaps; the save-as-attachment one is also added to
        /// OfflineModeControlIds in Initialize.
        /// </summary>
        private const string ND_COMPARE_BUTTON_ID = "NdCompareButton";
        private const string ND_COMPARE_GROUP_ID = "NdGroupCompare";
        private const string LOADING_LABEL_ID = "LoadingLabel";
        private const string ND_SAVE_AS_ATTACHMENT_BUTTON_ID = "NdSaveDocumentAsAttachment";

        /// <summary>
        /// Shared by every Ribbon instance; the decorator is fetched from the default factory on
        /// first use rather than at type load, and Lazy's default mode lets only one thread run
        /// that fetch.
        /// </summary>
        private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator =
            new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        /// <summary>
        /// Read without a null check by the compare, visibility and save-as-attachment callbacks,
        /// so it must be set first; otherwise the NullReferenceException is passed to OnException.
        /// </summary>
        public WordAddIn AddIn { get; set; }
        /// <summary>
        /// Only SubscribeEvents reads this stream.
        /// </summary>
        public IEventStream GlobalEvents { get; set; }

        /// <summary>
        /// The base constructor runs first, so the inherited injectionContainerWrapper already
        /// exists when the Word-specific builder fills it; this Ribbon is passed to the builder
        /// twice, in two parameter roles.
        /// </summary>
        public Ribbon(IOfficeApplication officeApplication, IInjectionContainer container,
            IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory) : base(officeApplication, container,
            registrationsComparer, simpleInjectorRegistrationsFactory)
        {
            ((InjectionContainerBuilderBase) new WordAddInContainerBuilder(injectionContainerWrapper,
                registrationsComparer, simpleInjectorRegistrationsFactory, officeApplication, this, this))
                .InitializeContainer();
        }

        /// <summary>
        /// Handler for InvalidateControlMessage events from SubscribeEvents: each listed id is
        /// passed to Globals.ThisAddIn.InvalidateControl, and an empty id list does nothing.
        /// </summary>
        private void InvalidateReviewRibbon(InvalidateControlMessage message)
        {
            var ci = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { message }};
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                foreach (var controlsId in message.controlsIds)
                {
                    if (Globals.ThisAddIn != null)
                    {
                        Globals.ThisAddIn.InvalidateControl(controlsId);
                    }
                    else
                    {
                        // The trace line lists every id and is written once per id, so a message
                        // with three ids and no ThisAddIn yields the same line three times.
                        TracingHelper.WriteIfEnabled(
                            string.Concat("Cannot invalidate ribbon controls. ThisAddIn is not initialized. conrol ids: ",
                                String.Join("; ", message.controlsIds),
                                ";")
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                // When OnException returns true the exception is swallowed, and control falls
                // through to OnExit as if the call had succeeded.
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, null);
        }

        public override void Initialize()
        {
            var ci = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0]
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // Runs before the offline list is touched, so the button id is appended to
                // whatever list the base set up.
                base.Initialize();

                // The Contains check keeps the id from being listed twice if Initialize runs again
                // or the base already listed it; a null list is left alone.
                if (OfflineModeControlIds != null && !OfflineModeControlIds.Contains(ND_SAVE_AS_ATTACHMENT_BUTTON_ID))
                {
                    OfflineModeControlIds.Add(ND_SAVE_AS_ATTACHMENT_BUTTON_ID);
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, null);
        }

        /// <summary>
        /// ribbonID reaches only the trace record; every ribbon id gets the XML from the same
        /// resource-name template, with {0} filled by the base helper.
        /// </summary>
        public override string GetCustomUI(string ribbonID)
        {
            string returnValue = default(string);
            var ci = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] {ribbonID}
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                try
                {
                    string ret;
                    ret = GetCustomRibbonResourceText("ZentaNor.Client.WordAddIn.Ribbon.{0}.xml");
                    TracingHelper.WriteIfEnabled(ret);
                    returnValue = ret;
                }
                catch (Exception e)
                {
                    // The message and stack are traced here before the rethrow, so they are
                    // recorded even when the outer OnException then swallows the error and the
                    // method returns null.
                    TracingHelper.WriteIfEnabled(e.Message + Environment.NewLine + e.StackTrace);
                    throw;
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, returnValue);

            return returnValue;
        }

        public void OnNdCompareButtonAction(IRibbonControl control)
        {
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { control } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                AddIn.ShowCompareDialog();
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, null);
        }

        protected override void InitializeRibbonCaptionsMaps()
        {
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // The base maps are filled first, and these entries are added on top of them.
                base.InitializeRibbonCaptionsMaps();
                // The group and the compare button share the NdCompareLabel text; the loading
                // label takes its text from the common AddIn resources, not the Word ones.
                RibbonLabelsMap.Add(ND_COMPARE_GROUP_ID, ResDe.NdCompareLabel);
                RibbonLabelsMap.Add(LOADING_LABEL_ID, C.AddIn.Properties.Resources.LoadingLabel);
                RibbonLabelsMap.Add(ND_COMPARE_BUTTON_ID, ResDe.NdCompareLabel);
                RibbonLabelsMap.Add(ND_SAVE_AS_ATTACHMENT_BUTTON_ID, ResDe.SaveAsAttachmentLable);
                RibbonScreentipsMap.Add(ND_COMPARE_BUTTON_ID, ResDe.CompareScreentip);
                // The save-as-attachment screentip reuses the button's label text; its supertip
                // comes from SaveDocumentAsAttachmentGetSupertip instead of this map.
                RibbonScreentipsMap.Add(ND_SAVE_AS_ATTACHMENT_BUTTON_ID, ResDe.SaveAsAttachmentLable);
                RibbonSupertipsMap.Add(ND_COMPARE_BUTTON_ID, ResDe.NdCompareSupertip);
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, null);
        }

        protected override DocumentApplicationAddInBase GetAddIn()
        {
            DocumentApplicationAddInBase returnValue = default(DocumentApplicationAddInBase);
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // The assignment only compiles if WordAddIn converts to
                // DocumentApplicationAddInBase; a null AddIn is returned as null.
                returnValue = AddIn;
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, returnValue);

            return returnValue;
        }

        protected override CommandBars GetAddInCommandBars()
        {
            CommandBars returnValue = default(CommandBars);
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // The command bars come from the host Word application; if Globals.ThisAddIn is
                // not yet set, the exception goes to OnException, and a swallowed one returns
                // null.
                returnValue = Globals.ThisAddIn.Application.CommandBars;
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, returnValue);

            return returnValue;
        }

        protected override void Load(IRibbonUI ribbonUI)
        {
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { ribbonUI } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // Keeps the ribbon handle that Office passes at load on ThisAddIn.
                ThisAddIn.RibbonUI = ribbonUI;
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, null);
        }

        public bool CompareDocumentsGroupGetVisible(IRibbonControl control)
        {
            var returnValue = default(bool);
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { control } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // Group visibility: null gives true, so the group stays shown while the loading
                // label is up, and true or false pass through.
                var showCompareDocuments = AddIn.ShowCompareDocuments;
                if (!showCompareDocuments.HasValue)
                {
                    returnValue = true;
                }
                else
                {
                    returnValue = showCompareDocuments.GetValueOrDefault();
                }
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, returnValue);

            return returnValue;
        }

        public bool LoadingLabelGetVisible(IRibbonControl control)
        {
            var returnValue = default(bool);
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { control } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                var showCompareDocuments = AddIn.ShowCompareDocuments;
                // The loading label shows only while ShowCompareDocuments is still null.
                returnValue = !showCompareDocuments.HasValue;
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, returnValue);

            return returnValue;
        }
        public void SubscribeEvents()
        {
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // Each InvalidateControlMessage on the global stream is traced twice, once by this
                // lambda and once inside InvalidateReviewRibbon; errors the stream reports go to
                // ExceptionLogger.
                GlobalEvents.Of<InvalidateControlMessage>().SubscribeSafe(i =>
                {
                    var lambdaCi = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { i } };
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(lambdaCi);
                        InvalidateReviewRibbon(i);
                    }
                    catch (Exception ex)
                    {
                        // The lambda has its own CallInformation, so a swallowed exception ends
                        // only that message's handling, and the subscription is not torn down by
                        // this method.
                        if (!ITraceLogCallDecorator.Value.OnException(lambdaCi, ex))
                        {
                            throw;
                        }
                    }

                    ITraceLogCallDecorator.Value.OnExit(lambdaCi, null);
                }, ExceptionLogger);
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, null);
        }

        public bool CompareButtonGetVisible(IRibbonControl control)
        {
            var returnValue = default(bool);
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { control } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                var showCompareDocuments = AddIn.ShowCompareDocuments;
                // GetValueOrDefault maps null to false, so the button stays hidden while loading
                // and appears only when the value is true.
                returnValue = showCompareDocuments.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, returnValue);

            return returnValue;
        }

        public string SaveDocumentAsAttachmentGetSupertip(IRibbonControl control)
        {
            string returnValue = default(string);
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { control } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // Picks between the enabled and disabled supertip texts using only ThisAddIn's
                // flag; offline mode is not consulted here.
                returnValue = ThisAddIn.IsSaveDocumentAsAttachmentButtonEnabled
                    ? ResDe.SaveAsAttachmentEnabledSuperTip
                    : ResDe.SaveAsAttachmentDisabledSuperTip;
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, returnValue);

            return returnValue;
        }


        public bool SaveDocumentAsAttachmentButtonGetEnabled(IRibbonControl control)
        {
            bool returnValue = default(bool);
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { control } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // Offline mode forces false whatever the flag says; online, the flag decides. For
                // example, offline with the flag true gives false, and online with the flag true
                // gives true.
                returnValue = OfflineModeManager.IsOfflineMode()
                    ? false
                    : ThisAddIn.IsSaveDocumentAsAttachmentButtonEnabled;
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, returnValue);

            return returnValue;
        }

        public void OnSaveDocumentAsAttachmentButtonAction(IRibbonControl control)
        {
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { control } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // Compare data for the active document is fetched through Globals.ThisAddIn and
                // passed unchanged to the dialog that AddIn shows.
                var compareDocumentsData = Globals.ThisAddIn.GetCompareDataForActiveDocument();
                AddIn.ShowSaveAsAttachmentDialog(compareDocumentsData);
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, null);
        }

        /// <summary>
        /// Repurposed-command signature: the value left in cancelDefault tells Office whether to
        /// skip its own Word 97-2003 save.
        /// </summary>
        public void FileSaveAsWord97_2003(IRibbonControl control, ref bool cancelDefault)
        {
            // cancelDefault is boxed here with its incoming value, so the trace records the input
            // and not the result; OnExit is also given null, not the result.
            var ci = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { control, cancelDefault } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(ci);
                // Chooses the first supported save type whose SaveAsType is Doc, or null when
                // there is none, and passes it to Save with both flags false. OfficeApplication
                // must implement IMultiDocumentApplication, or the cast throws. The wrapper's
                // boolean result becomes cancelDefault, and a swallowed exception leaves the
                // incoming value in place.
                cancelDefault = RibbonCallWrapperFunc(() => Save(false, false,
                    ((IMultiDocumentApplication)OfficeApplication).SupportedFileTypesForSave.FirstOrDefault(i => i.SaveAsType == NDSaveFormatType.Doc)));
            }
            catch (Exception ex)
            {
                if (!ITraceLogCallDecorator.Value.OnException(ci, ex))
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(ci, null);
        }
    }
}
