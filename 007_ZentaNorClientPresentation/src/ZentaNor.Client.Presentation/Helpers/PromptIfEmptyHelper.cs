/*
 * Finds profile attributes whose required check fails and asks the user, through a confirmation
 * dialog, whether to continue saving or return. Both check methods collect the failing attribute
 * names and hand them to one shared dialog routine, and they return true without a dialog when
 * nothing fails. A separate method sets the TreatPromptIfEmptyAsRequired flag on prompt-if-empty
 * attributes from the user's administrator role and the cabinet's options.
 */
namespace ZentaNor.Client.Presentation.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Client.Common.Contracts.Enums;
    using Client.Common.Contracts.Interfaces;
    using Client.Common.Contracts.Models;
    using Rest.Contracts.Enums.V2;
    using Interfaces;
    using Properties;
    using ViewModels;
    using Views;

    public class PromptIfEmptyHelper : IPromptIfEmptyHelper
    {
        private readonly IDialogFactory dialogFactory;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;

        public PromptIfEmptyHelper(IDialogFactory dialogFactory, INdFileExplorerAdapter ndFileExplorerAdapter)
        {
            this.dialogFactory = dialogFactory;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
        }

        /// <summary>
        ///     Checks if the given attributes are valid and prompts the user if not.
        /// </summary>
        /// <returns>Null if user clicks cancel so we can abort operation, false if we need to retry, true if all valid</returns>
        public bool? CheckAndPrompt(IEnumerable<ProfileAttribute> attributes)
        {
            // A null attribute list leaves this null, so the method returns true. The query is
            // lazy, so CheckRequired runs again when the dialog text is built.
            IEnumerable<string> emptyAttributeNames = attributes?.Where(a => a.CheckRequired() == ProfileRequiredCheckResult.Failed)
                                                                 .Select(a => a.Definition.Name);

            if (emptyAttributeNames?.Any() == true)
            {
                return ShowConfirmation(emptyAttributeNames);
            }

            return true; //no issues => valid => all files are valid
        }

        /// <summary>
        /// Checks if the given attributes for given location are valid and prompts the user if not.
        /// </summary>
        /// <typeparam name="TLocation">Location identifier, usually string but can be a more complex class if needed</typeparam>
        /// <param name="locationsAttributes">Dictionary with containing attributes for locations</param>
        /// <param name="invalidLocations">Here are the locations returned, that had validation errors</param>
        public bool? CheckAndPromptMultipleLocations<TLocation>(IDictionary<TLocation, IEnumerable<ProfileAttribute>> locationsAttributes,
                                                            out ICollection<TLocation> invalidLocations)
        {
            // Filled with each key that has at least one failing attribute; it stays empty when no
            // attribute fails.
            invalidLocations = new List<TLocation>();

            List<string> allEmptyAttributeNames = new List<string>();
            foreach (KeyValuePair<TLocation, IEnumerable<ProfileAttribute>> locationAttributes in locationsAttributes)
            {
                IEnumerable<ProfileAttribute> invalidAttributes = locationAttributes.Value.Where(a => a.CheckRequired() == ProfileRequiredCheckResult.Failed);
                if (invalidAttributes.Any())
                {
                    invalidLocations.Add(locationAttributes.Key);
                    // Names from every location go into one list; repeats across locations are
                    // removed when the dialog text is built.
                    allEmptyAttributeNames.AddRange(invalidAttributes.Select(attribute => attribute.Definition.Name));
                }
            }

            if (allEmptyAttributeNames.Any())
            {
                return ShowConfirmation(allEmptyAttributeNames);
            }

            return true; //no issues => valid => all files are valid
        }

        /// <summary>
        /// Returns whatever the dialog returns. Callers pass only non-empty name lists, which
        /// Aggregate needs. Each distinct name goes on its own indented line, so Client, Matter,
        /// Client becomes "\r\n    Client\r\n    Matter".
        /// </summary>
        private bool? ShowConfirmation(IEnumerable<string> attributeNames)
        {
            using (ConfirmationWindowViewModel viewModel = new ConfirmationWindowViewModel
            {
                AutomationIdBasePart   = "PromptIfEmptyConfirmation",
                Text                   = string.Format(Resources.RequiredAttributesConfirmation,
                                                       "\r\n    " + attributeNames.Distinct().Aggregate((r, s) => r + "\r\n    " + s)),
                ConfirmButtonCaption   = Resources.ContinueSaveButtonCaption,
                CancelButtonCaption    = Resources.ReturnButtonCaption,
                ShowCancelButtonFirst  = true,
                IsResizable            = true
            })
            {
                return dialogFactory.ShowDialog<ConfirmationWindow>(viewModel, false);
            }
        }

        public void UpdateTreatAsRequired(IEnumerable<ProfileAttribute> attributes, string cabinetId, bool isDocumentAdministrator, 
                                            bool isNewDocument)
        {
            IEnumerable<ProfileAttribute> promptIfEmptyAttributes = attributes?.Where(attr => attr.Definition.PromptIfEmpty);
            if (promptIfEmptyAttributes != null && promptIfEmptyAttributes.Any())
            {
                bool treatAsRequired = false;
                // Only a document administrator with a known cabinet id can get true; every other
                // case leaves treatAsRequired false and so clears any earlier true flag on these
                // attributes.
                if (isDocumentAdministrator && !string.IsNullOrEmpty(cabinetId))
                {
                    // Looks up the cabinet whose Guid equals cabinetId across all repositories of
                    // the membership; a null membership or no matching cabinet yields null
                    // options.
                    CabinetOptions? cabinetOptions = ndFileExplorerAdapter.GetMembership()
                                                                          .Result
                                                                          ?.Repositories
                                                                          .SelectMany(repository => repository.Cabinets)
                                                                          .FirstOrDefault(cabinet => cabinet.Guid.Equals(cabinetId))
                                                                          ?.Options;
                    // && binds tighter than ||, so the result is true when the admins flag is set,
                    // or when the document is new and the template flag is set; for example, a new
                    // document in a cabinet with only the template flag gives true, while an
                    // existing one gives false.
                    treatAsRequired = cabinetOptions != null && (cabinetOptions.Value.HasFlag(CabinetOptions.AdminsAlwaysPromptForMissingAttributes)
                                                                    || isNewDocument && cabinetOptions.Value.HasFlag(CabinetOptions.TemplateGeneratedDocumentsPromptForMissingAttributes));
                }

                foreach (ProfileAttribute promptIfEmptyAttribute in promptIfEmptyAttributes)
                {
                    promptIfEmptyAttribute.TreatPromptIfEmptyAsRequired = treatAsRequired;
                }
            }
        }
    }
}
