/*
 * Attempts to file Outlook documents to a recent location without showing any window. Each gate
 * can end the attempt: integration state, retain mode, document names, location metadata,
 * attribute validity, cabinet lookup and location validity. Attribute view models are built from
 * the location metadata. They can be filled from a default profile template or from values stored
 * with the location, applied through an OutlookLocationViewModel. When every check passes, a
 * LocationModel is built and the caller's save action is started on a task.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using ZentaNor.Client.AddIn;
	using ZentaNor.Client.Common.Contracts.Enums;
	using ZentaNor.Client.Common.Contracts.Infrastructure;
	using ZentaNor.Client.Common.Contracts.Interfaces;
	using ZentaNor.Client.Common.Contracts.Models;
	using ZentaNor.Client.Presentation.Tools;
	using ZentaNor.Client.Presentation.ViewModels;
	using ZentaNor.Client.Presentation.Extensions;
	using ZentaNor.Client.Presentation.ViewModels.TemplateHandlers;
	using ZentaNor.Rest.Contracts.Models;
	using ZentaNor.Rest.Contracts.Models.V1;
	using ZentaNor.Rest.Contracts.Enums;

	public partial class OutlookAddIn : OfficeAddInBase
	{
		private SilentSaveResult TrySaveOutlookDocumentsSilently(List<IDocument> documents, RecentLocationStorageInfo location, RetainProfileAttributeMode retainAttributesMode, Action<LocationModel> silentSaveAction, bool shouldApplyPrivateAccessSecurityTemplate = false)
		{
			if (this.PlatformConnectionStateProvider.IsIntegrationDisabled())
			{
				return SilentSaveResult.Canceled;
			}

			// && binds tighter than ||, so this returns Failed whenever the location opens in
			// edit-profile mode. It also returns Failed when values are retained and the location
			// did not come from select-workspace silent save.
			if (retainAttributesMode == RetainProfileAttributeMode.RetainProfileAttributeValues && !location.IsRecentLocationFromSelectWorkspaceSilentSave || location.OpenLocationInEditProfileMode)
			{
				// return failed when window should be shown, but there are no NdDocumentProfiles
				return SilentSaveResult.Failed;
			}

			try
			{
				if (ValidateDocumentNames(documents))
				{
					var attributesListRequestResult = ProfileAttributesHelper.NdDirectoryMetadata(location.StorageItemInfo, this.cabinetManagementAdapter);
					// A site resolution error also removes the location from the suggested recent
					// locations.
					if (attributesListRequestResult.Status == OperationStatus.NdSiteResolutionError)
					{
						this.ndFileExplorerAdapter.DeleteSuggestedRecentLocation(location.StorageItemInfo.Id);
						return SilentSaveResult.InvalidLocation;
					}

					var metadata = attributesListRequestResult.ToResult();

					if (metadata is not null)
					{
						var allowClosedAttributes = ZentaNor.Client.Presentation.Helpers.LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(
							metadata.CabinetId,
							this.adapter);

						var attributesList = metadata.ProfileAttributes.ConvertAll(attribute =>
							this.viewModelFactory.CreateProfileAttributeViewModel(
								attribute,
								includeCommonFiledValues: false,
								hideFields: true,
								showSmartProfileRecommendations: true,
								allowClosedAttributes: allowClosedAttributes));

						ProfileAttributesHelper.ResolveLinkedAttributes(attributesList);
						ProfileAttributesHelper.RecalculateDynamicAttributesStates(attributesList);

						// A default template is looked up only when attribute values are not
						// retained.
						NdProfileTemplate defaultTemplate = retainAttributesMode == RetainProfileAttributeMode.DoNotRetainProfileAttributeValues
							? this.GetDefaultTemplateForSilentSaving(attributesList, metadata.CabinetId)
							: null;

						if (defaultTemplate != null || location.DoProfileAttributeValuesExist)
						{
							var locationViewModel = this.container.Resolve<OutlookLocationViewModel>(null);

							locationViewModel.SetProfileAttributes(new ProfileAttributesReactiveList(attributesList, null),
																   metadata.CabinetId,
																   forFileOut: true,
																   reloadCollection: true);

							locationViewModel.InitializeSelectedProfileTemplateSubscription();

							// The default template wins over a template generated from the
							// location's stored values.
							locationViewModel.SelectedProfileTemplate = defaultTemplate ?? GenerateProfileTemplate(location.ProfileAttributeValues);

							// Wait blocks this thread until the retained values are applied. The
							// list is then re-read so validation sees the applied values.
							this.SetRetainedAttributeValues(locationViewModel).Wait();

							attributesList = locationViewModel.ProfileAttributes.ToList();
						}

						// A single invalid attribute, or one failing its required check, skips the
						// save and returns Failed.
						if (attributesList.All(i => i.IsValid && i.Model.CheckRequired() == ProfileRequiredCheckResult.Valid))
						{
							var cabinet = this.cabinetManagementAdapter
								.GetCabinetMetadata(metadata.CabinetId)
								.ToResult();
							
							if (cabinet is not null)
							{
								var containerPermission = this.ndFileExplorerAdapter
									.GetUserPermission(location.StorageItemInfo.Id, null)
									.ToResult();

								var locationModel = new LocationModel(location.StorageItemInfo)
								{
									CurrentCabinet = cabinet,
									FilingContainerId = location.StorageItemInfo.Id,
									ParentCabinetId = metadata.CabinetId,
									IsCabinetDestination = StorageItemTypeHelper.IsCabinetDestination(location.StorageItemInfo.ItemType, cabinet.AllowFileInWorkspaces)
								};

								// The container id set in the initializer is replaced with the
								// cabinet id for cabinet destinations and with the selected
								// directory's id otherwise.
								locationModel.FilingContainerId = locationModel.IsCabinetDestination
									? cabinet.Id
									: locationModel.SelectedDirectoryModel.Id;

								locationModel.LocationPath = location.Path;
								locationModel.TreeLocationPath = location.Path;
								locationModel.CurrentCabinetId = metadata.CabinetId;
								locationModel.ProfileAttributes = metadata.ProfileAttributes;
								locationModel.LocationProfileAttributes = metadata.ProfileAttributes;
								locationModel.ParentWorkspaceId = this.GetLocationParentWorkspaceId(location.StorageItemInfo);
								locationModel.AllowClosedAttributes = allowClosedAttributes;

								if (shouldApplyPrivateAccessSecurityTemplate)
								{
									locationModel.Permissions = this.GetPrivateSecurityPermissionsForCurrentUser();
								}

								if (locationModel.IsValid(containerPermission))
								{
									// Saved is returned as soon as the action is started.
									// Exceptions thrown inside the action are not caught by this
									// method's catch.
									this.TaskFactoryHelper.StartNew(
										() => silentSaveAction(locationModel),
										TaskCreationOptions.AttachedToParent);

									return SilentSaveResult.Saved;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.ExceptionLogger.Log(ex);
			}

			return SilentSaveResult.Failed;
		}

		/// <summary>
		/// Returns the cabinet's default template, matched by name ignoring case, only if it has
		/// attributes and contains neither workspace nor determined attributes for this location.
		/// Otherwise it returns null.
		/// </summary>
		private NdProfileTemplate GetDefaultTemplateForSilentSaving(IEnumerable<ProfileAttributeViewModel> attributesList, string cabinetId)
		{
			var defaultProfile = this.cabinetManagementAdapter
				.GetDefaultTemplate(cabinetId, null)
				?.ToResult()
				?.FirstOrDefault();

			if (defaultProfile != null)
			{
				var profileTemplate = this.cabinetManagementAdapter
					.GetProfileTemplates(cabinetId)
					.ToResult()
					?.FirstOrDefault(i => string.Equals(i.Name, defaultProfile.Template, StringComparison.OrdinalIgnoreCase));

				if (profileTemplate?.Attributes.Any() == true
					&& ProfileAttributesHelper.CheckProfileTemplateContainsWorkspaceAttributes(attributesList, profileTemplate) == false
					&& ProfileAttributesHelper.CheckProfileTemplateContainsDeterminedAttributes(attributesList, profileTemplate) == false)
				{
					return profileTemplate;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the id of a Workspace entry from the reversed item path, or null when the path
		/// has none. Lookup failures are logged and also give null.
		/// </summary>
		private string GetLocationParentWorkspaceId(StorageItemInfo locationInfo)
		{
			try
			{
				var locationPathForWorkspacesTracking = this.ndFileExplorerAdapter.GetItemPath(locationInfo).ToResultOrException();
				locationPathForWorkspacesTracking.Reverse();

				return locationPathForWorkspacesTracking
					.Where(path => path.Type == StorageItemType.Workspace)
					.Select(workspace => workspace.Id)
					.FirstOrDefault();
			}
			catch (Exception ex)
			{
				this.ExceptionLogger.Log(ex);
				return null;
			}
		}

		private async Task SetRetainedAttributeValues(OutlookLocationViewModel locationViewModel)
		{
			var retainProfileTemplateHandler = new RetainProfileValuesTemplateHandler(locationViewModel);
			await retainProfileTemplateHandler.ApplyProfileTemplateFromOutlook();
		}

		/// <summary>
		/// Builds a template from values stored with the location and marks them for use as initial
		/// values. A missing local date becomes DateTime.MinValue.
		/// </summary>
		private NdProfileTemplate GenerateProfileTemplate(List<ProfileAttributeValue> attributeValues)
		{
			return new NdProfileTemplate()
			{
				UseAttributeValuesAsInitial = true,
				Attributes = attributeValues.Select(attribute => new NdDocumentAttribute()
				{
					Id = attribute.Id,
					Value = attribute.Value,
					DateValue = attribute.DateLocalValue ?? DateTime.MinValue,
					Description = attribute.Description
				}).ToList()
			};
		}

		/// <summary>
		/// Returns a one-entry list with the private-access permission for the current user, or
		/// null when the user id cannot be obtained.
		/// </summary>
		private List<NdDocumentPermission> GetPrivateSecurityPermissionsForCurrentUser()
		{
			var currentUserIdResult = this.adapter.GetCurrentUserId();
			if (currentUserIdResult.HasResult)
			{
				var userInfo = this.adapter.GetUserInfoById(currentUserIdResult.Result).ToResult();
				var ndSecurityTemplate = SecurityTemplatesHelper.GetPrivateAccessNdPermisions(
					currentUserIdResult.Result,
					userInfo.DisplayName);

				return new List<NdDocumentPermission>() { ndSecurityTemplate };
			}

			return null;
		}
	}
}
