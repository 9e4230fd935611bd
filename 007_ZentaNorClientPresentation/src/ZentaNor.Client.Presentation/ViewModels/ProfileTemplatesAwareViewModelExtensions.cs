using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// What the dialogs with profile attributes and profile templates share: applying a template's (or predefined) values,
    /// disabling the attributes the user may not change, and validating the attributes.
    /// </summary>
    public static class ProfileTemplatesAwareViewModelExtensions
    {
        /// <summary>Applies each profile template the user selects to the attributes.</summary>
        public static void InitializeSelectedProfileTemplateSubscription(this IProfileTemplatesAwareViewModel viewModel)
        {
            var subscription = viewModel.WhenAnyValue(vm => vm.SelectedProfileTemplate)
                .Where(template => template != null)
                .SubscribeUISafe(template => ApplyTemplateValues(viewModel, template), viewModel.Logger);
            (viewModel as IHierarchicalDisposable)?.ResourcesToRelease.AddResource(subscription);
        }

        /// <summary>Selects the profile template and sets its values on the attributes it names.</summary>
        public static void ApplyProfileTemplate(this IProfileTemplatesAwareViewModel viewModel, NdProfileTemplate profileTemplate)
        {
            if (profileTemplate == null)
            {
                return;
            }

            ApplyTemplateValues(viewModel, profileTemplate);
            viewModel.SelectedProfileTemplate = profileTemplate;
        }

        /// <summary>Applies the default profile template, then the predefined values over it.</summary>
        public static void ApplyPredefinedAttributes(this IProfileTemplatesAwareViewModel viewModel, List<NdDocumentAttribute> predefinedAttributes,
            NdProfileTemplate defaultProfileTemplate)
        {
            viewModel.ApplyProfileTemplate(defaultProfileTemplate);
            SetAttributeValues(viewModel, predefinedAttributes, false);
        }

        /// <summary>Disables the read-only attributes for a user who is not an administrator of the cabinet.</summary>
        public static void DisableReadOnlyAttributes(this IProfileTemplatesAwareViewModel viewModel, bool isUserCabinetAdmin)
        {
            if (isUserCabinetAdmin || viewModel.ProfileAttributes == null)
            {
                return;
            }

            foreach (var attribute in viewModel.ProfileAttributes.Where(attribute => attribute.IsReadOnly))
            {
                attribute.DisableProfileAttribute(Resources.ReadOnlyMarkTooltip, false);
            }
        }

        /// <summary>
        /// Disables the workspace attribute and the attributes that organize workspaces while the location is a workspace
        /// (the workspace determines them), and enables them again elsewhere.
        /// </summary>
        public static void DisableWorkspaceBasedProfileAttributes(this IProfileTemplatesAwareViewModel viewModel, StorageItemType locationType, int workspaceAttributeId)
        {
            if (viewModel.ProfileAttributes == null)
            {
                return;
            }

            var isWorkspaceLocation = workspaceAttributeId > 0 && locationType == StorageItemType.Workspace;
            foreach (var attribute in viewModel.ProfileAttributes.Where(attribute => attribute.IsWorkspaceAttribute || attribute.IsWorkspaceOrganizedAttribute))
            {
                if (isWorkspaceLocation)
                {
                    attribute.DisableProfileAttribute(Resources.DisabledDeterminedByProfileAttributeToolTip, true);
                }
                else if (attribute.IsDisabeledAsWorkspaceBasedAttribute)
                {
                    attribute.EnableProfileAttribute();
                }
            }
        }

        /// <summary>Tells whether every attribute is valid; with <paramref name="showErrors"/> the invalid ones show why.</summary>
        public static bool ValidateProfileAttributes(this IProfileTemplatesAwareViewModel viewModel, bool showErrors = false)
        {
            if (viewModel.ProfileAttributes == null)
            {
                return true;
            }

            if (showErrors)
            {
                foreach (var attribute in viewModel.ProfileAttributes)
                {
                    attribute.ForceValidation();
                }
            }

            var isValid = viewModel.ProfileAttributes.All(attribute => !attribute.IsEnabled || attribute.IsValid);
            if (!isValid && showErrors)
            {
                viewModel.ProfileAttributes.ExpandAllGroupsWithInvalidAttributes();
            }

            return isValid;
        }

        private static void ApplyTemplateValues(IProfileTemplatesAwareViewModel viewModel, NdProfileTemplate profileTemplate)
        {
            SetAttributeValues(viewModel, profileTemplate.Attributes, profileTemplate.UseAttributeValuesAsInitial);
        }

        private static void SetAttributeValues(IProfileTemplatesAwareViewModel viewModel, IEnumerable<NdDocumentAttribute> values, bool asInitialValues)
        {
            if (values == null || viewModel.ProfileAttributes == null)
            {
                return;
            }

            foreach (var value in values)
            {
                var attribute = viewModel.ProfileAttributes.FirstOrDefault(a => a.Model.Id == value.Id);
                if (attribute == null || !attribute.IsEnabled)
                {
                    continue;
                }

                var attributeValue = value.Values?.Any() == true ? string.Join(";", value.Values) : value.Value;
                if (asInitialValues)
                {
                    attribute.SetInitialValue(attributeValue);
                }
                else
                {
                    attribute.SetValueCommand.Execute(new PretendedAttributeValueToSet { PretendedValue = attributeValue, ValidateAfterSet = true });
                }
            }
        }
    }
}
