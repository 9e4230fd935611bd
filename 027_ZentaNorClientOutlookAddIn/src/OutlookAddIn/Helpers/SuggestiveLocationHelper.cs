/*
 * Produces labels and tooltips for the quick-file suggested-location controls. It shortens long
 * labels to a fixed width with an ellipsis, escapes ampersands, and picks caption and tooltip
 * resources from the selection, connection and workspace state, checked in a fixed order. Location
 * tooltips add the retained profile attribute values when the retain mode and the stored data
 * allow it.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ClientCommonResources = ZentaNor.Client.Common.Properties.Resources;
using ZentaNor.Client.OutlookAddIn.Properties;
using ZentaNor.Client.Presentation.Tools;
using System;
using System.Linq;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
    public static class SuggestiveLocationHelper
    {
        /// <summary>
        /// A button label longer than 20 characters keeps 17 of them and then an ellipsis, 18
        /// characters in all.
        /// </summary>
        private const int BUTTON_QUICK_FILE_LAST_USED_LOCATION_MAX_LENGTH = 20;
        private const int BUTTON_QUICK_FILE_LAST_USED_LOCATION_LABEL_PART_LENGTH = 17;
        /// <summary>
        /// Drop-down items allow 36 characters; longer ones keep 33 characters and then an
        /// ellipsis.
        /// </summary>
        private const int DROPDOWN_BUTTON_QUICK_FILE_LAST_USED_LOCATION_MAX_LENGTH = 36;
        private const int DROPDOWN_BUTTON_QUICK_FILE_LAST_USED_LOCATION_LABEL_PART_LENGTH = 33;
        private const string BUTTON_QUICK_FILE_LAST_USED_LOCATION_TRIMMED_LABEL_FORMAT = "{0}…";
        /// <summary>
        /// Doubles each ampersand, so "A&amp;B" becomes "A&amp;&amp;B" and the control shows one
        /// literal ampersand rather than taking it as a mnemonic marker; null or empty input
        /// returns null.
        /// </summary>
        public static string ReplaceAmpersand(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            return str.Replace("&", "&&");
        }

        public static string GetTrimmedLabel(string label)
        {
            return GetTrimedLabel(label, BUTTON_QUICK_FILE_LAST_USED_LOCATION_MAX_LENGTH,
                BUTTON_QUICK_FILE_LAST_USED_LOCATION_LABEL_PART_LENGTH);
        }

        public static string GetDropDownTrimmedLabel(string label)
        {
            return GetTrimedLabel(label, DROPDOWN_BUTTON_QUICK_FILE_LAST_USED_LOCATION_MAX_LENGTH,
                DROPDOWN_BUTTON_QUICK_FILE_LAST_USED_LOCATION_LABEL_PART_LENGTH);
        }

        /// <summary>
        /// Checks run in order: no selection first, then a missing address, then no cabinets with
        /// workspaces, so an earlier state hides later ones.
        /// </summary>
        public static string GetSelectWorkspaceLabel(bool isMessageSelected, bool hasCabinetsWithWorkspaces, string emailAddress, bool trimmeNotStaticLabel)
        {
            if (!isMessageSelected)
            {
                return Resources.NoEmailIsSelectedCaption;
            }
            if (string.IsNullOrEmpty(emailAddress))
            {
                return ClientCommonResources.NoDataAvailable;
            }
            if (!hasCabinetsWithWorkspaces)
            {
                if (!trimmeNotStaticLabel)
                {
                    return string.Format(Resources.NoSuggestionsLocationsFomat, emailAddress);
                }
                // Only the no-suggestions text, which embeds the address, is ever trimmed; the
                // other captions come back unchanged.
                return GetTrimmedLabel(string.Format(Resources.NoSuggestionsLocationsFomat, emailAddress));
            }
            return Resources.SelectWorkspaceButtonCaption;
        }

        /// <summary>
        /// Same order as the label, with authentication checked after the address; an address made
        /// only of spaces counts as missing here.
        /// </summary>
        public static string GetSelectWorkspaceSuperTip(bool isMessageSelected, bool isAuthenticated, bool hasCabinetsWithWorkspaces, string selectedEmailAddress)
        {
            if (!isMessageSelected)
            {
                return Resources.NoEmailIsSelectedToolTip;
            }
            if (string.IsNullOrWhiteSpace(selectedEmailAddress))
            {
                return Resources.NoConnectionToExhangeServerToolTip;
            }
            if (!isAuthenticated)
            {
                return Resources.NonAuthenticatedToolTip;
            }
            if (!hasCabinetsWithWorkspaces)
            {
                return Resources.NoCabinetsWithWorkspacesAndSuggestedLocationsToolTip;
            }
            return Resources.SelectWorkspaceButtonToolTip;
        }

        /// <summary>
        /// The first line is the location path with one element removed, or the unavailable text
        /// when the path is empty; retained attributes follow after a blank line.
        /// </summary>
        public static string GetSuggestiveLocationSuperTip(RecentLocationStorageInfo suggestiveLocation, RetainProfileAttributeMode retainProfileAttributeMode)
        {
            var path = string.Format(Resources.RecentSuggestiveLocationSuperTip,
                string.IsNullOrEmpty(suggestiveLocation.Path) ? Resources.PathUnavailableToolTip : PathGeneratorHelper.RemovePathElements(suggestiveLocation.Path, 1, true, true));
            // Attributes are appended only when retaining is switched on and the location actually
            // holds attribute values.
            if (retainProfileAttributeMode != RetainProfileAttributeMode.DoNotRetain && suggestiveLocation.DoProfileAttributeValuesExist)
            {
                return path + Environment.NewLine + Environment.NewLine + GetRetainedProfileAttributesValue(suggestiveLocation.ProfileAttributeValues);
            }
            return path;
        }

        /// <summary>
        /// Skips attributes with empty values and puts each remaining one on its own line.
        /// </summary>
        private static string GetRetainedProfileAttributesValue(System.Collections.Generic.List<ProfileAttributeValue> profileAttributesList)
        {
            return string.Join(Environment.NewLine, profileAttributesList.Where(attribute => !String.IsNullOrEmpty(attribute.Value)).Select(attribute => attribute.GetTextRepresentation(true)));
        }

        /// <summary>
        /// Null, or any label within maxLength, passes through unchanged; for example, a
        /// 25-character label with limits 20 and 17 keeps its first 17 characters and then "…".
        /// </summary>
        private static string GetTrimedLabel(string label, int maxLength, int labelPartMaxLength)
        {
            if (label != null && label.Length > maxLength)
            {
                return string.Format(BUTTON_QUICK_FILE_LAST_USED_LOCATION_TRIMMED_LABEL_FORMAT, label.Substring(0, labelPartMaxLength));
            }
            return label;
        }
    }
}
