/*
 * Connects Word's ribbon to the shared add-in logic. Office calls these methods for custom UI XML,
 * for control labels, visibility, enablement and tips, and for button clicks and reused built-in
 * save commands. The constructor fills the injection container, then Initialize,
 * InitializeRibbonCaptionsMaps and SubscribeEvents prepare the per-control state that the
 * callbacks read. Each method is wrapped in the same trace pattern: OnEntry, then the body, then
 * OnException in a catch filter, then OnExit. If OnException returns true, the exception is
 * swallowed and the method returns its default. If it returns false, the exception propagates and
 * OnExit is skipped.
 */
namespace ZentaNor.Client.WordAddIn
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Reflection;
    using global::System.Runtime.InteropServices;
    using global::ZentaNor.Client.AddIn;
    using global::ZentaNor.Client.Common.Contracts.Enums;
    using global::ZentaNor.Client.Common.Contracts.Interfaces;
    using global::ZentaNor.Client.Common.Contracts.Models;
    using global::ZentaNor.Client.Common.Infrastructure;
    using global::ZentaNor.Client.Common.Infrastructure.Tracing;
    using global::ZentaNor.Client.WordAddIn.Properties;
    using global::Microsoft.Office.Core;
    using global::Microsoft.Office.Interop.Word;
    using global::ZentaNor.Decorators.Contract;
    using static global::ZentaNor.Client.WordAddIn.Ribbon.RibbonConstants;
    using global::ZentaNor.IoC.Interfaces;
    using global::ZentaNor.IoC.SimpleInjector;
    using CallInformation = global::DecoratorAddin.Decorators.CallInformation;

    [ComVisible(true)]
    public partial class Ribbon : DocumentApplicationRibbonBase
    {
        /// <summary>
        /// Sets up the shared trace decorator lazily through the default decorator factory, so the
        /// factory runs on the first .Value access from any traced method, not when the type loads.
        /// Lazy's default thread-safety mode means one instance is built even if ribbon callbacks
        /// race on that first access.
        /// </summary>
        static Ribbon()
        {ITraceLogCallDecorator = new global::System.Lazy<global::ZentaNor.Decorators.Contract.ITraceLogCallDecorator>(new global::System.Func<global::ZentaNor.Decorators.Contract.ITraceLogCallDecorator>(global::ZentaNor.Decorators.Contract.DecoratorFactories.DefaultFactory.GetDecorator<global::ZentaNor.Decorators.Contract.ITraceLogCallDecorator>));
        }

        /// <summary>
        /// The base constructor runs first, so base state such as injectionContainerWrapper is in
        /// place before the Word-specific container builder runs.
        /// </summary>
        public Ribbon(
            IOfficeApplication officeApplication,
            IInjectionContainer container,
            IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory)
            : base(officeApplication, container, registrationsComparer, simpleInjectorRegistrationsFactory)
        {
            // This instance is passed twice, once for each of two constructor parameters, so the
            // builder can register the ribbon in two roles without another object.
            var globalItemsCollection = new WordAddInContainerBuilder(
                this.injectionContainerWrapper,
                registrationsComparer,
                simpleInjectorRegistrationsFactory,
                officeApplication,
                this,
                this);

            // Registrations have to be in the container before any callback resolves services,
            // which is why this runs in the constructor rather than in Initialize.
            globalItemsCollection.InitializeContainer();
        }

        /// <summary>
        /// Tells the shared base which Office host it runs under, so base logic can branch on Word.
        /// </summary>
        protected override AddInApplicationType AddInApplicationType => AddInApplicationType.Word;

        /// <summary>
        /// Extends base initialization by adding the save-as-attachment button to the offline-mode
        /// control ids after the base set-up has run.
        /// </summary>
        public override void Initialize()
        {
            // Records the instance, the method and its arguments for the trace decorator. The same
            // object is handed to OnEntry, OnException and OnExit, so all three see the same call.
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0],
            };
            // The catch below uses a when filter, so OnException runs before the stack unwinds.
            // Its boolean return decides whether the exception is swallowed (true) or keeps
            // propagating (false).
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                base.Initialize();
                // A null list is left alone. The Contains check keeps the id in the list at most
                // once, even if Initialize runs more than once.
                if (this.OfflineModeControlIds != null
                    && !this.OfflineModeControlIds.Contains(NdSaveAsAttachmentButtonId))
                {
                    this.OfflineModeControlIds.Add(NdSaveAsAttachmentButtonId);
                }
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            // OnExit is reached only on normal completion or after a swallowed exception; a
            // propagating exception bypasses it.
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Returns the ribbon XML that Office loads for the given ribbon id; the RibbonID argument
        /// itself is used only for tracing.
        /// </summary>
        public override string GetCustomUI(string RibbonID)
        {
            string result = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { RibbonID },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                try
                {
                    // The resource name is passed as a template with its {0} placeholder intact;
                    // GetCustomRibbonResourceText receives the template, not a finished name.
                    string uiString = GetCustomRibbonResourceText("ZentaNor.Client.WordAddIn.Ribbon.{0}.xml");

                    // Traces the raw XML before ReplaceNativeTabsVisibilityLabels changes it, so a
                    // malformed resource can be seen as loaded.
                    TracingHelper.WriteIfEnabled(uiString);

                    result = ReplaceNativeTabsVisibilityLabels(uiString);
                }
                catch (global::System.Exception ex)
                {
                    // The inner handler writes the message and stack trace to the trace log. It
                    // then rethrows, so the outer filter still decides whether to swallow the
                    // exception.
                    TracingHelper.WriteIfEnabled(ex.Message + global::System.Environment.NewLine + ex.StackTrace);

                    // A bare throw keeps the original stack trace for OnException. If that call
                    // swallows the exception, result stays null and Office receives null as the
                    // custom UI.
                    throw;
                }
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            // The XML handed to Office is also passed to OnExit as the traced result.
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Click handler for the compare button; it only hands off to the add-in's compare dialog.
        /// </summary>
        public void OnNdCompareButtonAction(IRibbonControl control)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                AddIn.ShowCompareDialog();
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Visibility of the compare group. While ShowCompareDocuments is still null, the group is
        /// shown (true), so the loading label inside it can appear.
        /// </summary>
        public bool CompareDocumentsGroupGetVisible(IRibbonControl control)
        {
            bool result = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Worked cases: null gives true (shown while loading), true gives true, false
                // gives false. Compare this with CompareButtonGetVisible, which maps null to
                // false.
                result = AddIn.ShowCompareDocuments ?? true;
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// The loading label is visible only while ShowCompareDocuments has no value. Once it
        /// becomes true or false, the label hides and the group and button follow the value.
        /// </summary>
        public bool LoadingLabelGetVisible(IRibbonControl control)
        {
            bool result = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Example: with ShowCompareDocuments null, this returns true and
                // CompareButtonGetVisible returns false. With it true, this returns false and the
                // button shows.
                result = !AddIn.ShowCompareDocuments.HasValue;
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Must be called before control-invalidation messages can refresh the ribbon; until then,
        /// published InvalidateControlMessage items reach no handler here.
        /// </summary>
        public void SubscribeEvents()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0],
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Each InvalidateControlMessage published on GlobalEvents is routed to
                // InvalidateReviewRibbon. ExceptionLogger is passed as the second argument to
                // SubscribeSafe.
                GlobalEvents.Of<InvalidateControlMessage>()
                    .SubscribeSafe(
                        i =>
                        {
                            // Inside the delegate, MethodBase.GetCurrentMethod reports the
                            // delegate's own method rather than SubscribeEvents, so each message
                            // is traced as a separate call.
                            var lambdaCallInformation = new CallInformation
                            {
                                Instance = this,
                                Method = MethodBase.GetCurrentMethod(),
                                MethodArguments = new object[] { i },
                            };
                            try
                            {
                                ITraceLogCallDecorator.Value.OnEntry(lambdaCallInformation);
                                // Runs on each message for as long as the subscription lives, not
                                // just once during SubscribeEvents.
                                InvalidateReviewRibbon(i);
                            }
                            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(lambdaCallInformation, ex))
                            {
                            }

                            ITraceLogCallDecorator.Value.OnExit(lambdaCallInformation, null);
                        },
                        ExceptionLogger);

            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Visibility of the compare button itself. Unlike the group, it stays hidden until
        /// ShowCompareDocuments is known.
        /// </summary>
        public bool CompareButtonGetVisible(IRibbonControl control)
        {
            bool result = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Worked cases: null gives false (hidden while loading), true gives true, false
                // gives false.
                result = AddIn.ShowCompareDocuments ?? false;
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Chooses the super tip for the save-as-attachment button from the add-in's enabled flag
        /// alone. Unlike the enabled callback, offline mode does not affect which tip is chosen.
        /// </summary>
        public string SaveDocumentAsAttachmentGetSuperTip(IRibbonControl control)
        {
            string result = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // When the flag is false, the disabled tip is returned; otherwise the enabled tip
                // is returned.
                if (!ThisAddIn.IsSaveDocumentAsAttachmentButtonEnabled)
                {
                    result = Resources.SaveAsAttachmentDisabledSuperTip;
                }
                else
                {
                    result = Resources.SaveAsAttachmentEnabledSuperTip;
                }
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Enablement of the save-as-attachment button. Offline mode always disables it; otherwise
        /// the add-in's flag decides.
        /// </summary>
        public bool SaveDocumentAsAttachmentButtonGetEnabled(IRibbonControl control)
        {
            bool result = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The offline check comes first, so the flag is read only when online. Example:
                // offline and flag true gives false; online and flag true gives true.
                if (!this.OfflineModeManager.IsOfflineMode())
                {
                    result = ThisAddIn.IsSaveDocumentAsAttachmentButtonEnabled;
                }
                else
                {
                    result = false;
                }
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Click handler that collects compare data for the active document and opens the
        /// save-as-attachment dialog with it.
        /// </summary>
        public void OnSaveDocumentAsAttachmentButtonAction(IRibbonControl control)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The data is taken from whichever document is active at click time; the dialog
                // receives that snapshot.
                CompareDocumentsData compareDocumentsData = Globals.ThisAddIn.GetCompareDataForActiveDocument();

                this.AddIn.ShowSaveAsAttachmentDialog(compareDocumentsData);
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Handler for Word's built-in save-all command. Each changed document is saved through
        /// SaveAllDocuments inside the base call wrapper.
        /// </summary>
        public void FileSaveAll(IRibbonControl control, ref bool cancelDefault)
        {
            // MethodArguments holds cancelDefault's value at entry; because the bool is boxed,
            // later changes to the ref parameter do not show in the trace.
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control, cancelDefault },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The delegate returns true only after SaveAllDocuments completes. If OnException
                // swallows an exception, the delegate returns false.
                this.RibbonCallWrapperFunc(
                    () =>
                    {
                        bool result = default;
                        var lambdaCallInformation = new CallInformation
                        {
                            Instance = this,
                            Method = MethodBase.GetCurrentMethod(),
                            MethodArguments = new object[0],
                        };
                        try
                        {
                            ITraceLogCallDecorator.Value.OnEntry(lambdaCallInformation);
                            SaveAllDocuments();
                            result = true;
                        }
                        catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(lambdaCallInformation, ex))
                        {
                        }

                        ITraceLogCallDecorator.Value.OnExit(lambdaCallInformation, result);

                        return result;
                    });
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Handler for Word's Save As 97-2003 command. It opens this add-in's save flow with the
        /// legacy .doc format preselected.
        /// </summary>
        public void FileSaveAsWord97_2003(IRibbonControl control, ref bool cancelDefault)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control, cancelDefault },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The wrapper's boolean becomes cancelDefault. In Office command repurposing, this
                // tells Word whether to skip its own built-in action after this handler.
                cancelDefault = this.RibbonCallWrapperFunc(
                    () =>
                    {
                        bool result = default;
                        var lambdaCallInformation = new CallInformation
                        {
                            Instance = this,
                            Method = MethodBase.GetCurrentMethod(),
                            MethodArguments = new object[0],
                        };
                        try
                        {
                            ITraceLogCallDecorator.Value.OnEntry(lambdaCallInformation);
                            // canBeNative is false and a dialog is shown. The preselected type is
                            // the first supported save type whose SaveAsType matches
                            // wdFormatDocument; if none matches, null is passed.
                            result = this.Save(
                                showDialog: true,
                                canBeNative: false,
                                itemPreSelectedDocumentType: this.OfficeApplication.SupportedFileTypesForSave.FirstOrDefault(i => i.SaveAsType == (int)WdSaveFormat.wdFormatDocument));
                        }
                        catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(lambdaCallInformation, ex))
                        {
                        }

                        ITraceLogCallDecorator.Value.OnExit(lambdaCallInformation, result);

                        return result;
                    });
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Handler for Word's Save As .docx command. It uses the same pattern as the 97-2003
        /// handler, with the XML document format preselected.
        /// </summary>
        public void FileSaveAsWordDocx(IRibbonControl control, ref bool cancelDefault)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control, cancelDefault },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                cancelDefault = this.RibbonCallWrapperFunc(
                    () =>
                    {
                        bool result = default;
                        var lambdaCallInformation = new CallInformation
                        {
                            Instance = this,
                            Method = MethodBase.GetCurrentMethod(),
                            MethodArguments = new object[0],
                        };
                        try
                        {
                            ITraceLogCallDecorator.Value.OnEntry(lambdaCallInformation);
                            // The preselected type matches wdFormatXMLDocument. FirstOrDefault
                            // yields null when the supported list has no such entry.
                            result = this.Save(
                                showDialog: true,
                                canBeNative: false,
                                itemPreSelectedDocumentType:
                                this.OfficeApplication.SupportedFileTypesForSave.FirstOrDefault(i => i.SaveAsType == (int)WdSaveFormat.wdFormatXMLDocument));
                        }
                        catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(lambdaCallInformation, ex))
                        {
                        }

                        ITraceLogCallDecorator.Value.OnExit(lambdaCallInformation, result);

                        return result;
                    });
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Handler for Word's save-as-template command, which preselects the XML template format.
        /// </summary>
        public void FileSaveAsWordDotx(IRibbonControl control, ref bool cancelDefault)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control, cancelDefault },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                cancelDefault = this.RibbonCallWrapperFunc(
                    () =>
                    {
                        bool result = default;
                        var lambdaCallInformation = new CallInformation
                        {
                            Instance = this,
                            Method = MethodBase.GetCurrentMethod(),
                            MethodArguments = new object[0],
                        };
                        try
                        {
                            ITraceLogCallDecorator.Value.OnEntry(lambdaCallInformation);
                            // The preselected type matches wdFormatXMLTemplate. The dialog is
                            // always shown, and canBeNative is false, as in the other save-as
                            // handlers.
                            result = this.Save(
                                showDialog: true,
                                canBeNative: false,
                                itemPreSelectedDocumentType:
                                this.OfficeApplication.SupportedFileTypesForSave.FirstOrDefault(i => i.SaveAsType == (int)WdSaveFormat.wdFormatXMLTemplate));
                        }
                        catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(lambdaCallInformation, ex))
                        {
                        }

                        ITraceLogCallDecorator.Value.OnExit(lambdaCallInformation, result);

                        return result;
                    });
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Handler for Word's Save As OpenDocument Text command, which preselects the ODT format.
        /// </summary>
        public void FileSaveAsWordOpenDocumentText(IRibbonControl control, ref bool cancelDefault)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control, cancelDefault },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                cancelDefault = this.RibbonCallWrapperFunc(
                    () =>
                    {
                        bool result = default;
                        var lambdaCallInformation = new CallInformation
                        {
                            Instance = this,
                            Method = MethodBase.GetCurrentMethod(),
                            MethodArguments = new object[0],
                        };
                        try
                        {
                            ITraceLogCallDecorator.Value.OnEntry(lambdaCallInformation);
                            // The preselected type matches wdFormatOpenDocumentText. A null
                            // preselection reaches Save when the supported list lacks ODT.
                            result = this.Save(
                                showDialog: true,
                                canBeNative: false,
                                itemPreSelectedDocumentType: this.OfficeApplication.SupportedFileTypesForSave.FirstOrDefault(i => i.SaveAsType == (int)WdSaveFormat.wdFormatOpenDocumentText));
                        }
                        catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(lambdaCallInformation, ex))
                        {
                        }

                        ITraceLogCallDecorator.Value.OnExit(lambdaCallInformation, result);

                        return result;
                    });
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Handler for Word's Save As PDF/XPS command. The lookup preselects the PDF format only;
        /// XPS is not matched here.
        /// </summary>
        public void FileSaveAsPdfOrXps(IRibbonControl control, ref bool cancelDefault)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { control, cancelDefault },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                cancelDefault = this.RibbonCallWrapperFunc(
                    () =>
                    {
                        bool result = default;
                        var lambdaCallInformation = new CallInformation
                        {
                            Instance = this,
                            Method = MethodBase.GetCurrentMethod(),
                            MethodArguments = new object[0],
                        };
                        try
                        {
                            ITraceLogCallDecorator.Value.OnEntry(lambdaCallInformation);
                            // The preselected type matches wdFormatPDF. The returned boolean flows
                            // out through the wrapper into cancelDefault.
                            result = this.Save(
                                showDialog: true,
                                canBeNative: false,
                                itemPreSelectedDocumentType:
                                this.OfficeApplication.SupportedFileTypesForSave.FirstOrDefault(i => i.SaveAsType ==
                                    (int)WdSaveFormat.wdFormatPDF));
                        }
                        catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(lambdaCallInformation, ex))
                        {
                        }

                        ITraceLogCallDecorator.Value.OnExit(lambdaCallInformation, result);

                        return result;
                    });
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Adds this add-in's captions to the base label, screentip and super-tip maps, keyed by
        /// ribbon control id, after the base entries.
        /// </summary>
        protected override void InitializeRibbonCaptionsMaps()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0],
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Base entries are added first; the Word-specific ids are added after them.
                base.InitializeRibbonCaptionsMaps();
                // The compare group and the compare button share the same label text resource.
                this.RibbonLabelsMap.Add(NdCompareGroupId, Resources.NdCompareLabel);
                this.RibbonLabelsMap.Add(LoadingLabelId, global::ZentaNor.Client.AddIn.Properties.Resources.LoadingLabel);
                this.RibbonLabelsMap.Add(NdCompareButtonId, Resources.NdCompareLabel);
                this.RibbonLabelsMap.Add(NdSaveAsAttachmentButtonId, Resources.SaveAsAttachmentLable);
                this.RibbonScreentipsMap.Add(NdCompareButtonId, Resources.CompareScreentip);
                // The save-as-attachment screentip reuses the label resource text. Its super tip
                // comes from SaveDocumentAsAttachmentGetSuperTip, not from this map.
                this.RibbonScreentipsMap.Add(NdSaveAsAttachmentButtonId, Resources.SaveAsAttachmentLable);
                this.RibbonSupertipsMap.Add(NdCompareButtonId, Resources.NdCompareSupertip);
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Gives the base class the add-in instance that this ribbon holds, so shared logic can
        /// reach it through the override.
        /// </summary>
        protected override DocumentApplicationAddInBase GetAddIn()
        {
            DocumentApplicationAddInBase result = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0],
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                result = this.AddIn;
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Supplies Word's command bars; the base and the save methods here run built-in commands
        /// by name through them.
        /// </summary>
        protected override CommandBars GetAddInCommandBars()
        {
            CommandBars result = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0],
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The bars are read from Globals.ThisAddIn on each call, not cached, so the
                // current application object is always used.
                result = Globals.ThisAddIn.Application.CommandBars;
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Ribbon load hook. It keeps the IRibbonUI on the static ThisAddIn.RibbonUI so code
        /// outside this ribbon can reach the loaded ribbon.
        /// </summary>
        protected override void Load(IRibbonUI ribbonUi)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { ribbonUi },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // A later load overwrites the stored reference.
                ThisAddIn.RibbonUI = ribbonUi;
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Opens Word's own Save As dialog. If the FileSaveAs command throws, it logs the error and
        /// falls back to the SaveACopyButton command.
        /// </summary>
        protected override void TryShowLocalOfficeFileSaveAsDialog()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0],
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The flag starts true and is cleared only by the catch, so the fallback runs only
                // after the first command has thrown.
                var isCommandMatched = true;
                try
                {
                    // The exception is handed to ExceptionLogger.Handle rather than rethrown, so
                    // the fallback below still runs.
                    GetAddInCommandBars().RunCommand("FileSaveAs", true);
                }
                catch (global::System.Exception ex)
                {
                    isCommandMatched = false;
                    ExceptionLogger.Handle(ex);
                }

                if (!isCommandMatched)
                {
                    // An exception from the fallback is not caught locally; it reaches the outer
                    // trace filter.
                    GetAddInCommandBars().RunCommand("SaveACopyButton", true);
                }
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Asks the add-in to invalidate each control id carried in the message, so Office queries
        /// the get-callbacks for those controls again.
        /// </summary>
        private void InvalidateReviewRibbon(InvalidateControlMessage message)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { message },
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Each id is handled on its own. An empty id list does nothing, and no trace line
                // is written.
                foreach (string ribbonId in message.controlsIds)
                {
                    // The null check runs once per id. If ThisAddIn is not set up yet, no control
                    // is invalidated.
                    if (Globals.ThisAddIn != null)
                    {
                        Globals.ThisAddIn.InvalidateControl(ribbonId);
                    }
                    else
                    {
                        // This line is inside the loop, so it is written once per id and lists
                        // every id each time. For example, 3 ids give 3 identical trace lines.
                        TracingHelper.WriteIfEnabled(
                            $"Cannot invalidate ribbon controls. ThisAddIn is not initialized. conrol ids: {string.Join("; ", message.controlsIds)};");
                    }
                }
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Saves every open Word document that has unsaved changes. Each one is activated and then
        /// Word's built-in save command runs, so Word's normal save behaviour applies.
        /// </summary>
        public void SaveAllDocuments()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0],
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Collects the native objects taken from Word so the finally block can release
                // them whether or not the loop finishes.
                List<object> objectsToRelease = new List<object>();
                try
                {
                    var documents = Globals.ThisAddIn.Application
                        .Documents;

                    // The Documents collection is added before anything else can throw, so it is
                    // released even if the count check or the loop fails.
                    objectsToRelease.Add(documents);

                    // With zero open documents, the loop is skipped and only the collection is
                    // released.
                    if (documents.Count != 0)
                    {
                        foreach (Document document in documents)
                        {
                            objectsToRelease.Add(documents);
                            IOfficeDocument openedDocument = (Globals.ThisAddIn.GetOfficeDocument(document));

                            // Unchanged documents are skipped, so they are not activated and no
                            // save is started for them.
                            if (!openedDocument.HasChanges)
                            {
                                continue;
                            }

                            // Activation comes first because the FileSave command acts on the
                            // active document; without it, the wrong document would be saved.
                            openedDocument.Activate();

                            // The built-in save runs through RunCommand, so a document without a
                            // file path may show Word's own save prompt.
                            GetAddInCommandBars().RunCommand("FileSave", true);
                        }
                    }
                }
                finally
                {
                    // Release the native objects to avoid errors and locks.
                    Globals.ThisAddIn.MarshalWrapper.ReleaseComObjects(objectsToRelease, true);
                }
            }
            catch (global::System.Exception ex) when (ITraceLogCallDecorator.Value.OnException(callInformation, ex))
            {
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
    }
}
