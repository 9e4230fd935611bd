/*
 * Turns DLP and MIP check results into user-facing text and formats DLP entries for display.
 * GetViolationMessage picks one message by priority: a null result first, then a failed MIP check,
 * then a failed DLP rule check. ShowViolationMessage shows that message in a message box only when
 * it is non-empty. Entry formatting adds an optional priority prefix and a label chosen by
 * resolution source, and uses the none text when there is no input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Enums.V2;
using ContractsResources = ZentaNor.Client.Common.Contracts.Properties.Resources;

namespace ZentaNor.Client.Presentation.Helpers
{
    public static class DlpHelper
    {
        #region Public Methods

        public static void ShowViolationMessage(DlpRuleCheckResult checkResult, IDialogFactory dialogFactory)
        {
            string message = GetViolationMessage(checkResult);

            if (!string.IsNullOrEmpty(message))
            {
                dialogFactory.ShowMessageBox(message, ContractsResources.DialogTitle, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, true);
            }
        }

        public static string GetViolationMessage(DlpRuleCheckResult checkResult)
        {
            // A null result counts as a violation, so callers get the generic DLP message rather
            // than an empty string.
            if (checkResult == null)
            {
                return ContractsResources.DlpRuleViolationMessage;
            }

            // The MIP check is tested first, so when both checks fail only the MIP message, with
            // the policy name filled in, is returned.
            if (!checkResult.PassedMipCheck)
            {
                return string.Format(ContractsResources.MipViolationFormat, checkResult.MipPolicyName);
            }

            if (!checkResult.PassedDlpRuleCheck)
            {
                return ContractsResources.DlpRuleViolationMessage;
            }

            // Empty means both checks passed, and ShowViolationMessage relies on this to skip the
            // dialog.
            return string.Empty;
        }

        public static string GetDlpEntryDisplayString(DlpEntryInfo entryInfo)
        {
            return entryInfo == null ? Resources.NoneText : GetDlpEntryDisplayStringInternal(entryInfo);
        }

        public static List<string> GetDlpEntriesDisplayStrings(List<DlpEntryInfo> entriesInfo)
        {
            var result = new List<string>();

            // Null entries are dropped first. If the list is null or nothing remains, the result
            // holds just the none text, so it is never empty.
            var dlpEntriesInfo = entriesInfo?.Where(entry => entry != null).ToList();

            if (dlpEntriesInfo != null && dlpEntriesInfo.Any())
            {
                result.AddRange(dlpEntriesInfo.Select(GetDlpEntryDisplayStringInternal));
            }
            else
            {
                result.Add(Resources.NoneText);
            }

            return result;
        }

        #endregion

        #region Methods

        private static string GetDlpEntryDisplayStringInternal(DlpEntryInfo entryInfo)
        {
            // Example: priority 3 and name X with the cabinet source give "3-X (" followed by the
            // cabinet label and ")". Without a priority, the prefix is empty.
            string priorityString = entryInfo.Priority.HasValue ? $"{entryInfo.Priority.Value}-" : string.Empty;

            switch (entryInfo.ResolutionSource)
            {
                case ResolutionSource.Document:
                    return $"{priorityString}{entryInfo.Name} ({Resources.DlpDocumentResolutionSource})";
                case ResolutionSource.Cabinet:
                    return $"{priorityString}{entryInfo.Name} ({Resources.DlpCabinetResolutionSource})";
                case ResolutionSource.EnvelopTemplate:
                    return $"{priorityString}{entryInfo.Name} ({entryInfo.Comment})";
                // Any other source returns the bare name, with no priority prefix and no label.
                default:
                    return entryInfo.Name;
            }
        }

        #endregion
    }
}
