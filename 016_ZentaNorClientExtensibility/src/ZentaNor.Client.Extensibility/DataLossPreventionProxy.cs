/*
 * Reports a document's data loss prevention rules to extensibility callers as a set of boolean
 * flags. GetRules records the call with a lazily created journal decorator and asks the file
 * explorer adapter for the document info with its DLP rules, profile attributes and restriction
 * data. It then maps each REST rule value to the matching flag on a new DlpRules. When the lookup
 * has no result or is not successful, the caller gets a DlpRules with no flags set by this code.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Enums.V2;
using DlpRules = ZentaNor.Client.COM.Models.DlpRules;
using DlpRulesRest = ZentaNor.Rest.Contracts.Enums.V2.DlpRules;
using IDlpRules = ZentaNor.Client.COM.Interfaces.IDlpRules;
using ZentaNor.Client.COM.Helpers;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.Client.Common;


namespace ZentaNor.Client.Extensibility
{
    public class DataLossPreventionProxy : IDataLossPreventionProxy
    {

        #region private members
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        #endregion

        #region decorators
        /// <summary>
        /// Static and lazy, so the decorator is fetched from the factory once, on the first
        /// GetRules call, and then shared by all instances.
        /// </summary>
        private static readonly Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator = new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);
        #endregion

        public DataLossPreventionProxy(INdFileExplorerAdapter ndFileExplorerAdapter)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
        }

        #region methods

        /// <summary>
        /// return dlp rules for the selected document
        /// </summary>
        [JournalMethod]
        public IDlpRules GetRules([JournalParameter(Name = "doc id")] string documentId)
        {
            // Passes the current method and its argument to the journal decorator before the
            // lookup, so the call is recorded even if the lookup later throws.
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation() { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { documentId } });
            var documentInfo = ndFileExplorerAdapter.GetDocumentInfo(documentId, optionalAttributes: new List<OptionalAttributes> { OptionalAttributes.dlpRules, OptionalAttributes.profileAttributes, OptionalAttributes.restricted });
            // Rules are converted only when the lookup both has a result and succeeded. Any other
            // outcome yields a fresh DlpRules.
            return documentInfo.HasResult && documentInfo.IsSuccessful ? ConvertDlpRulesToExtensibilityDlpRules(documentInfo.Result.DLPRules) : new DlpRules();
        }


        /// <summary>
        /// convert internal dlp rules object to extensibility object
        /// </summary>
        private IDlpRules ConvertDlpRulesToExtensibilityDlpRules(List<DlpRulesRest> rules)
        {
            // Each flag this method sets is only ever set to true. A rule listed twice has no
            // further effect, and a flag whose rule is absent keeps the value DlpRules gives it.
            // For example, [Print, Copy] sets PrintDocument and CopyDocument.
            IDlpRules dlpRules = new DlpRules();
            foreach (var dlpRule in rules)
            {
                switch (dlpRule)
                {
                    case DlpRulesRest.Link:
                        dlpRules.DeliverSecureLink = true;
                        break;
                    case DlpRulesRest.Download:
                        dlpRules.DownloadDocument = true;
                        break;
                    case DlpRulesRest.Copy:
                        dlpRules.CopyDocument = true;
                        break;
                    case DlpRulesRest.Move:
                        dlpRules.MoveDocument = true;
                        break;
                    case DlpRulesRest.Print:
                        dlpRules.PrintDocument = true;
                        break;
                    case DlpRulesRest.NdSync:
                        dlpRules.NdSync = true;
                        break;
                    case DlpRulesRest.Echoing:
                        dlpRules.Echoing = true;
                        break;
                    // The REST names do not match the flag names one to one: AvvEdit maps to
                    // ModifyAvvess, ShoInCollab to CollabSpaces, O365 to OfficeOnline and Link to
                    // DeliverSecureLink.
                    case DlpRulesRest.AvvEdit:
                        dlpRules.ModifyAvvess = true;
                        break;
                    case DlpRulesRest.ShoInCollab:
                        dlpRules.CollabSpaces = true;
                        break;
                    case DlpRulesRest.O365:
                        dlpRules.OfficeOnline = true;
                        break;
                    case DlpRulesRest.Attach:
                        dlpRules.AttachDocument = true;
                        break;
                    // A rule value without a case here throws, and the exception leaves GetRules,
                    // so no partial rule set is returned.
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            return dlpRules;
        }
        #endregion

    }
}
