/*
 * Static helpers that link profile attribute view models to each other and copy a profile
 * template's values into them. Visibility and validation helpers reveal dynamic attributes and put
 * the first invalid attribute into edit mode. Fetch helpers load attribute metadata for an item
 * and fall back to its parent cabinet. Check helpers compare a template, or a set of new values,
 * with the current ones to find workspace, determined or read-only attributes that would change.
 * ResolveLinkedAttributes must run before ApplyTemplate or ApplyPredefinedAttributes, because
 * those read ParentViewModel and DefaultValueSourceViewModel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Presentation.Tools
{
  public static class ProfileAttributesHelper
  {
    /// <summary>
    /// Compares every pair in the list, so the cost grows with the square of its size. An id of
    /// zero means "no link". If several view models share an Id, the last one in list order becomes
    /// the parent or default source.
    /// </summary>
    public static void ResolveLinkedAttributes(List<ProfileAttributeViewModel> viewModels)
    {
      foreach (var parent in viewModels)
      {
        foreach (var child in viewModels)
        {
          if (child.Model.Definition.LinkedId != 0 && child.Model.Definition.LinkedId == parent.Model.Definition.Id)
          {
            child.ParentViewModel = parent;
          }

          if (child.Model.Definition.DefaultSourceId != 0 && child.Model.Definition.DefaultSourceId == parent.Model.Definition.Id)
          {
            child.DefaultValueSourceViewModel = parent;
          }
        }
      }
    }

    /// <summary>
    /// Only ever makes attributes visible; nothing here hides an attribute that is no longer
    /// referenced.
    /// </summary>
    public static void RecalculateDynamicAttributesStates(List<ProfileAttributeViewModel> attribute)
    {
      foreach (var firstLevelAttribute in attribute)
      {
        ShowDynamicAttributesForAttribute(attribute, firstLevelAttribute);
      }
    }

    /// <summary>
    /// Collects dynamic attribute ids from every lookup value of the attribute, not only from a
    /// selected one. Each hidden match is made visible before the recursive call. Because only
    /// attributes that are still hidden are picked, a cycle of references stops instead of
    /// recursing forever.
    /// </summary>
    private static void ShowDynamicAttributesForAttribute(List<ProfileAttributeViewModel> attributesCollection, ProfileAttributeViewModel attribute)
    {
      var relatedDynamicAttributes = attribute.Model.LookupValues?
        .Where(i => i.DynamicAttributes != null)
        .SelectMany(i => i.DynamicAttributes)
        .ToList();
      if (relatedDynamicAttributes == null)
      {
        return;
      }

      foreach (var relatedAttribute in attributesCollection.Where(i => relatedDynamicAttributes.Contains(i.Model.Id) && !i.IsVisible).ToList())
      {
        relatedAttribute.IsVisible = true;
        relatedAttribute.Model.ValidateDynamicByRequiredRule = true;
        ShowDynamicAttributesForAttribute(attributesCollection, relatedAttribute);
      }
    }

    /// <summary>
    /// Tries the item's own metadata first. On failure, and when not cancelled, it asks the parent
    /// cabinet. The result is returned only if the request was not cancelled and its status is not
    /// a connection issue; otherwise the caller gets null.
    /// </summary>
    public static NdDirectoryMetadata GetProfileAttributes(ItemViewModel viewModel, ICabinetManagementAdapter cabinetManagementAdapter, bool useDefaultEmailProfile = false, CancellationTokenSource cancellationToken = null)
    {
      if (viewModel == null)
      {
        return null;
      }

      var metadataResult = NdDirectoryMetadata(viewModel.Model, cabinetManagementAdapter, useDefaultEmailProfile, cancellationToken: cancellationToken);
      if (metadataResult.NullCheck(i => i.IsSuccessful, false))
      {
        return metadataResult.Result;
      }

      var parentCabinet = viewModel.GetParentCabinet();
      // If there is no parent cabinet, metadataResult keeps the failed item-level result, and that
      // result goes through the status check below.
      if (cancellationToken.NullCheck(i => !i.IsCancellationRequested, true) && parentCabinet != null)
      {
        metadataResult = useDefaultEmailProfile ? cabinetManagementAdapter.GetEmailProfileAttributes(parentCabinet.Model) : cabinetManagementAdapter.GetProfileAttributes(parentCabinet.Model);
      }

      if (!cancellationToken.NullCheck(i => i.IsCancellationRequested, false) && !ConnectionIssueStatusesHelper.IsConnectionIssue(metadataResult.Status))
      {
        return metadataResult.ToResultOrException();
      }

      return null;
    }

    /// <summary>
    /// Returns null instead of an OperationResult when cancellation was already requested, so
    /// callers must allow for a null result.
    /// </summary>
    public static OperationResult<NdDirectoryMetadata> NdDirectoryMetadata(StorageItemInfo storageItemInfo, ICabinetManagementAdapter cabinetManagementAdapter, bool useDefaultEmailProfile = false, bool loadDefaultings = false, CancellationTokenSource cancellationToken = null)
    {
      if (!cancellationToken.NullCheck(i => !i.IsCancellationRequested, true))
      {
        return null;
      }

      return useDefaultEmailProfile ? cabinetManagementAdapter.GetEmailProfileAttributes(storageItemInfo, loadDefaultings) : cabinetManagementAdapter.GetProfileAttributes(storageItemInfo, loadDefaultings);
    }

    /// <summary>
    /// An empty-string value is still copied into the template; only null values and inactive
    /// attributes are dropped.
    /// </summary>
    public static NdProfileTemplate CreateProfileTemplateFromAttributes(IEnumerable<ProfileAttribute> attributes)
    {
      return new NdProfileTemplate
             {
               Attributes = attributes.Where(a => a.IsActive && a.Value != null).Select(a => a.ToNdDocumentAttribute(false)).ToList()
             };
    }

    /// <summary>
    /// Missing required values count as invalid only when no attribute has a failed validation
    /// result. Explicit validation failures therefore take precedence over empty required fields.
    /// </summary>
    public static void SetFocusToFirstInvalidProfile(IEnumerable<ProfileAttributeViewModel> attributes)
    {
      SetFocusToInvalidAttribute(GetFirstInvalidAttribute(attributes, attributes is { } && !attributes.Any(attribute => attribute.LastValidationResults?.IsValid == false)));
    }

    public static bool CheckProfileTemplateContainsWorkspaceAttributes(IEnumerable<ProfileAttributeViewModel> profileAttributes, NdProfileTemplate profileTemplate)
    {
      return profileAttributes.Where(pa => pa.IsDisabeledAsWorkspaceBasedAttribute).Any(item => CheckIfAttributeIsGoingToBeChanged(item, profileTemplate));
    }

    public static bool CheckProfileTemplateContainsDeterminedAttributes(IEnumerable<ProfileAttributeViewModel> profileAttributes, NdProfileTemplate profileTemplate)
    {
      // Looks only at disabled, determined attributes that appear in the template. The result is
      // true if any of them lacks a non-blank template value for its default source while its own
      // template value is non-blank.
      return !profileAttributes.Where(pa => !pa.IsEnabled && pa.IsDisabeledAsDetermined && profileTemplate.Attributes.Any(i => i.Id == pa.Model.Id)).All(item => CheckIfDeterminedAttributeHasParentValueOrBothValuesAreEmpty(item, profileTemplate));
    }

    public static bool CheckProfileTemplateContainsReadOnlyAttributes(IEnumerable<ProfileAttributeViewModel> profileAttributes, NdProfileTemplate profileTemplate)
    {
      return profileAttributes.Where(pa => !pa.IsEnabled && pa.IsReadOnly).Any(item => CheckIfAttributeIsGoingToBeChanged(item, profileTemplate));
    }

    /// <summary>
    /// Unlinked attributes are applied before linked ones, so a parent's value is set before the
    /// child lookup that depends on it. Any exception is logged and stops the loop, which leaves
    /// the remaining attributes unchanged.
    /// </summary>
    public static void ApplyPredefinedAttributes(IEnumerable<ProfileAttributeViewModel> profileAttributes, NdProfileTemplate profileTemplate, IExceptionLogger exceptionLogger)
    {
      try
      {
        var ndDocumentAttributes = profileTemplate.Attributes;

        var availableProfileAttributeViewModels = profileAttributes.Where(p => p.Model.Definition.LinkedId == 0 && p.IsEnabled).ToList();
        availableProfileAttributeViewModels.AddRange(profileAttributes.Where(p => p.Model.Definition.LinkedId != 0 && p.IsEnabled));

        foreach (var attribute in availableProfileAttributeViewModels)
        {
          var ndDocumentAttribute = ndDocumentAttributes.FirstOrDefault(a => a.Id == attribute.Model.Id);
          if (ndDocumentAttribute != null)
          {
            if (profileTemplate.UseAttributeValuesAsInitial)
            {
              attribute.SetInitialValue(ndDocumentAttribute.Value);
            }

            if (attribute.UseLookup)
            {
              var parentNdDocumentAttribute = ndDocumentAttributes.FirstOrDefault(a => a.Id == attribute.ParentViewModel.NullCheck(parent => parent.Model.Id));
              // The parent value comes from the template when the parent is enabled (or absent)
              // and present in the template. Otherwise the parent's current value on screen is
              // used.
              var parentPretendedValue = (attribute.ParentViewModel?.IsEnabled ?? true) && parentNdDocumentAttribute is { } ? parentNdDocumentAttribute.Value : attribute.ParentViewModel?.AttributeValue;
              // Partial search is requested only when an enabled parent has no template entry and
              // no current value, so the child lookup cannot be narrowed by a parent.
              var partialSearch = attribute.ParentViewModel?.IsEnabled == true && parentNdDocumentAttribute == null && string.IsNullOrEmpty(parentPretendedValue);

              var preparedAttributeValues = new PretendedAttributeValueToSet
                                            {
                                              PretendedValue = ndDocumentAttribute.Value,
                                              ParentForPretendedValue = parentPretendedValue,
                                              PartialSearch = partialSearch
                                            };

              ((ICommand)attribute.SetValueCommand).Execute(preparedAttributeValues);
            }
            else
            {
              // Non-lookup attributes go through GetProfileAttributeValue, so dates are converted
              // to local time and formatted before being set.
              var value = GetProfileAttributeValue(attribute.Model.Definition.Type, ndDocumentAttribute);
              var preparedAttributeValues = new PretendedAttributeValueToSet
                                            {
                                              PretendedValue = value
                                            };

              ((ICommand)attribute.SetValueCommand).Execute(preparedAttributeValues);
            }
          }
          else if (ShouldBeErased(attribute, profileAttributes))
          {
            ((ICommand)attribute.SetValueCommand).Execute(new PretendedAttributeValueToSet
                                              {
                                                PretendedValue = string.Empty
                                              });
          }
        }
      }
      catch (Exception e)
      {
        exceptionLogger.Log(e);
      }
    }

    /// <summary>
    /// Attributes without a dependency are always erased when the template omits them. A dependent
    /// attribute is kept only when its default source exists and is disabled. For example, an
    /// attribute whose source is disabled keeps the value derived from that source.
    /// </summary>
    private static bool ShouldBeErased(ProfileAttributeViewModel attribute, IEnumerable<ProfileAttributeViewModel> profileAttributes)
    {
      if (attribute.Model.Definition.DependencyType != NdDependencyType.None)
      {
        return profileAttributes.FirstOrDefault(attr => attr.Model.Id == attribute.Model.Definition.DefaultSourceId)?.IsEnabled ?? true;
      }

      return true;
    }

    /// <summary>
    /// Unlike ApplyPredefinedAttributes, this never erases attributes missing from the template and
    /// takes the lookup parent value only from the template. When attributesWhichShouldBeReplaced
    /// is null, every matching template entry is applied; otherwise only the listed attributes are.
    /// </summary>
    public static void ApplyTemplate(IEnumerable<ProfileAttributeViewModel> profileAttributes, NdProfileTemplate profileTemplate, IExceptionLogger exceptionLogger, IEnumerable<ProfileAttributeViewModel> attributesWhichShouldBeReplaced = null)
    {
      try
      {
        var ndDocumentAttributes = profileTemplate.Attributes;

        var availableProfileAttributeViewModels = profileAttributes.Where(p => p.Model.Definition.LinkedId == 0 && p.IsEnabled).ToList();
        availableProfileAttributeViewModels.AddRange(profileAttributes.Where(p => p.Model.Definition.LinkedId != 0 && p.IsEnabled));

        foreach (var attribute in availableProfileAttributeViewModels)
        {
          var ndDocumentAttribute = ndDocumentAttributes.FirstOrDefault(a => a.Id == attribute.Model.Id && (attributesWhichShouldBeReplaced?.Any(x => x.Model.Id == attribute.Model.Id) ?? true));

          if (ndDocumentAttribute != null)
          {
            if (profileTemplate.UseAttributeValuesAsInitial)
            {
              attribute.SetInitialValue(ndDocumentAttribute.Value);
            }

            if (attribute.UseLookup)
            {
              var parentNdDocumentAttribute = ndDocumentAttributes.FirstOrDefault(a => a.Id == attribute.ParentViewModel.NullCheck(parent => parent.Model.Id));
              var preparedAttributeValues = new PretendedAttributeValueToSet
                                            {
                                              PretendedValue = ndDocumentAttribute.Value,
                                              ParentForPretendedValue = parentNdDocumentAttribute.NullCheck(parent => parent.Value)
                                            };

              ((ICommand)attribute.SetValueCommand).Execute(preparedAttributeValues);
            }
            else
            {
              var value = GetProfileAttributeValue(attribute.Model.Definition.Type, ndDocumentAttribute);
              var preparedAttributeValues = new PretendedAttributeValueToSet
                                            {
                                              PretendedValue = value
                                            };

              ((ICommand)attribute.SetValueCommand).Execute(preparedAttributeValues);
            }
          }
        }
      }
      catch (Exception e)
      {
        exceptionLogger.Log(e);
      }
    }

    /// <summary>
    /// Keeps an attribute when it is not dynamic, when some lookup value of any attribute lists its
    /// id as dynamic, or when it already holds a non-blank value.
    /// </summary>
    public static IEnumerable<ProfileAttribute> GetVisibleAttributes(IEnumerable<ProfileAttribute> attributes)
    {
      return attributes.Where(attribute => !attribute.Definition.IsDynamic || attributes.Any(attr =>
        attr.LookupValues?.Any(value => value.DynamicAttributes?.Contains(attribute.Id) ?? false) ?? false) || !string.IsNullOrWhiteSpace(attribute?.Value)).ToList();
    }

    /// <summary>
    /// Dynamic attributes and collapsed groups with errors are revealed before the focus target is
    /// chosen, so the attribute put into edit mode is one the user can see.
    /// </summary>
    public static void SetFocusToFirstInvalidProfile(ProfileAttributesReactiveList attributes)
    {
      attributes?.ShowInvalidDynamicAttributes();
      attributes?.ExpandAllGroupsWithInvalidAttributes();
      SetFocusToInvalidAttribute(GetFirstInvalidAttribute(attributes?.GetOrderedCollection(), attributes is { } && !attributes.Any(attribute => attribute.LastValidationResults?.IsValid == false)));
    }

    /// <summary>
    /// Selects attributes whose current value is empty and that have a template entry;
    /// ApplyTemplate can use this list to fill only blanks. The query is deferred, so
    /// AttributeValue is read again on each enumeration.
    /// </summary>
    public static IEnumerable<ProfileAttributeViewModel> GetProfileAttribuetsWhichShouldBeReplaced(IEnumerable<ProfileAttributeViewModel> profileAttributes, NdProfileTemplate profileTemplate)
    {
      return profileAttributes.Where(attribute =>
        profileTemplate.Attributes.Any(templateAttribute => templateAttribute.Id == attribute.Model.Id && string.IsNullOrEmpty(attribute.AttributeValue)));
    }

    /// <summary>
    /// Returns true when any original workspace attribute gets a different value (ordinal,
    /// case-sensitive) in attributesToSet. It also returns true when the attribute linked from the
    /// first workspace attribute gets a new non-null value that differs from its original. The
    /// linked check does not depend on the attribute being iterated, so it applies as soon as one
    /// original workspace attribute exists.
    /// </summary>
    public static bool CheckThatWorkspaceAttributesWillBeOverriding(IEnumerable<ProfileAttribute> attributesToSet, IEnumerable<ProfileAttribute> originalAttributes)
    {
      var workspaceAttribute = attributesToSet?.Where(attr => attr.Definition.IsWorkspaceAttribute || attr.Definition.IsWorkspaceOrganizedAttribute).ToList();
      var workspaceLinkedAttr = workspaceAttribute?.FirstOrDefault(attr => attr.Definition.IsWorkspaceAttribute)?.Definition.LinkedId;
      var linkedAttrValue = attributesToSet?.FirstOrDefault(x => x.Id == workspaceLinkedAttr)?.Value;
      var initialLinkedAttr = originalAttributes.FirstOrDefault(x => x.Id == workspaceLinkedAttr);

      return originalAttributes.Where(x => x.Definition.IsWorkspaceAttribute || x.Definition.IsWorkspaceOrganizedAttribute)
        .Any(attr => workspaceAttribute.Any(x => !string.Equals(x.Value, attr.Value) && x.Id.Equals(attr.Id)) || linkedAttrValue?.Equals(initialLinkedAttr?.Value) == false);
    }

    /// <summary>
    /// Cabinet administrators bypass the check. Otherwise each read-only attribute with a non-blank
    /// original value must keep it. Visible lookups compare key sets by count and membership; other
    /// attributes compare values ignoring case, so "ABC" to "abc" passes. The first mismatch
    /// returns false.
    /// </summary>
    public static bool CheckReadOnlyAttributesCanBeChanged(IEnumerable<ProfileAttribute> attributesToSet, IEnumerable<ProfileAttribute> originalAttributes, bool isCabinetAdmin)
    {
      if (isCabinetAdmin)
      {
        return true;
      }

      var readOnlyAttributes = originalAttributes?.Where(i => i.Definition.IsReadOnly && !string.IsNullOrWhiteSpace(i.Value)).ToList();
      foreach (var readOnlyAttribute in readOnlyAttributes)
      {
        var attributeToSet = attributesToSet.FirstOrDefault(i => i.Id == readOnlyAttribute.Id);
        if (readOnlyAttribute.Definition.UseLookup && readOnlyAttribute.Definition.IsLookupVisible)
        {
          var values = readOnlyAttribute.LookupValues.Select(i => i.Key);
          if (readOnlyAttribute.LookupValues.Count == attributeToSet.LookupValues.Count && attributeToSet.LookupValues.All(i => values.Contains(i.Key)))
          {
            continue;
          }

          return false;
        }

        if (!string.Equals(readOnlyAttribute.Value, attributeToSet.Value, StringComparison.OrdinalIgnoreCase))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Edit mode is the only focus signal set here; a null attribute means nothing is invalid and
    /// nothing changes.
    /// </summary>
    private static void SetFocusToInvalidAttribute(ProfileAttributeViewModel invalidAttribute)
    {
      if (invalidAttribute != null)
      {
        invalidAttribute.IsInEditMode = true;
      }
    }

    private static ProfileAttributeViewModel GetFirstInvalidAttribute(IEnumerable<ProfileAttributeViewModel> attributes, bool includePromptIfEmpty)
    {
      if (attributes == null)
      {
        return null;
      }

      // Disabled attributes are never chosen, because the user could not correct them.
      return attributes.FirstOrDefault(j => (!j.IsValid || (includePromptIfEmpty && j.Model.CheckRequired() == ProfileRequiredCheckResult.MissingRequired)) && j.IsEnabled);
    }

    /// <summary>
    /// For dates, DateTime.MinValue stands for "no date" and becomes an empty string. Any other
    /// date is converted to local time and written in the invariant general format, month/day/year
    /// then 24-hour time.
    /// </summary>
    private static string GetProfileAttributeValue(NdAttributeType attributeType, NdDocumentAttribute ndDocumentAttribute)
    {
      if (attributeType == NdAttributeType.Date)
      {
        return ndDocumentAttribute.DateValue != DateTime.MinValue ? ndDocumentAttribute.DateValue.ToLocalTime().ToString(CultureInfo.InvariantCulture) : string.Empty;
      }

      return ndDocumentAttribute.Value;
    }

    private static bool CheckIfAttributeIsGoingToBeChanged(ProfileAttributeViewModel attributeToChange, NdProfileTemplate ndProfileTemplate)
    {
      // Compares the current value with the template value (ordinal) after the same date
      // formatting used when applying, so a date does not count as changed only because of its
      // format.
      return ndProfileTemplate.Attributes.Any(templateItem => templateItem.Id == attributeToChange.Model.Id && attributeToChange.AttributeValue != GetProfileAttributeValue(attributeToChange.Model.Definition.Type, templateItem));
    }

    private static bool CheckIfDeterminedAttributeHasParentValueOrBothValuesAreEmpty(ProfileAttributeViewModel attributeToChange, NdProfileTemplate ndProfileTemplate)
    {
      var determinedAttributeValue = ndProfileTemplate.Attributes.FirstOrDefault(templateItem => templateItem.Id == attributeToChange.Model.Id)?.Value;
      // Passes when the template holds a non-blank value for the default source, or when the
      // determined attribute's own template value is blank. Both cases require the default source
      // to have a template entry.
      return ndProfileTemplate.Attributes.Any(templateItem => templateItem.Id == attributeToChange.DefaultValueSourceViewModel.Model.Id && (!string.IsNullOrWhiteSpace(templateItem.Value) || string.IsNullOrWhiteSpace(determinedAttributeValue)));
    }
  }
}
