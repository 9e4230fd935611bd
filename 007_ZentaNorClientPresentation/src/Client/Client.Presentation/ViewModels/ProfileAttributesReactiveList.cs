/*
 * Keeps a flat reactive list of profile attribute view models and, beside it, a display layout
 * split into ungrouped attributes and named groups. Dynamic attributes start hidden in a pool.
 * Each is inserted right after the attribute whose lookup values list its id, and this repeats for
 * its own children. A mapping from parent id to the children shown lets them be hidden again
 * later. A lookup-values change on any attribute rebuilds that attribute's dynamic children.
 * Validation can pull hidden but active invalid dynamic attributes into the ungrouped list so
 * their errors are seen. Show and hide steps run under one lock object.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure.ProfileAttribureGroups;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class ProfileAttributesReactiveList : ReactiveList<ProfileAttributeViewModel>
	{
		private bool hasProfileAttributes;
		private bool isDataGrouped;

		private ObservableCollection<ProfileAttributeViewModel> nonGroupedAttributes;
		private ObservableCollection<ProfileAttributesGroup> groups;

		/// <summary>
		/// Hidden pool: dynamic attributes not currently placed in any layout collection; showing
		/// one removes it from here and hiding adds it back.
		/// </summary>
		private List<ProfileAttributeViewModel> dynamicAttributes;
		/// <summary>
		/// Invalid dynamic attributes appended to NonGroupedAttributes by
		/// ShowInvalidDynamicAttributes, tracked so the next call or ClearProfileValues can take
		/// them out again.
		/// </summary>
		private List<ProfileAttributeViewModel> shownInvalidDynamicAttributes;
		/// <summary>
		/// Maps a parent attribute's Model.Id to the dynamic attributes currently shown after it;
		/// HideDynamicAttributesForAttribute uses it to find what to remove.
		/// </summary>
		private Dictionary<int, List<ProfileAttributeViewModel>> dynamicAttributesMapping;

		private object dynamicAttributesChangeLocker = new object();

		/// <summary>
		/// Leaves NonGroupedAttributes and Groups null and installs no lookup-change subscriptions;
		/// InitializeFromCollection fills the layout later.
		/// </summary>
		public ProfileAttributesReactiveList()
		{
			InitializeInternalCollections();
			InitializeClearCommandSubscriptions();

			ChangeTrackingEnabled = true;
		}

		public ProfileAttributesReactiveList(IEnumerable<ProfileAttributeViewModel> initialCollection, CabinetGroups cabinetGroups = null)
			: base(initialCollection)
		{
			InitializeInternalCollections();
			// The pool is filled before grouping, since BuildAttributesGroups shows dynamic
			// children from the pool as it places each attribute.
			InitializeDynamicAttributesSubscriptions(initialCollection);

			BuildAttributesGroups(initialCollection, cabinetGroups);
			InitializeClearCommandSubscriptions();

			ChangeTrackingEnabled = true;
		}

		/// <summary>
		/// Appends to the flat list, while NonGroupedAttributes is rebuilt from only the given
		/// collection.
		/// </summary>
		public void InitializeFromCollection(IEnumerable<ProfileAttributeViewModel> initialCollection, CabinetGroups cabinetGroups = null)
		{
			AddRange(initialCollection);
			InitializeDynamicAttributesSubscriptions(initialCollection);
			BuildAttributesGroups(initialCollection, cabinetGroups);
		}

		/// <summary>
		/// Returns a new list, ungrouped first and then each group in order, so callers may change
		/// the layout collections while iterating it.
		/// </summary>
		public IEnumerable<ProfileAttributeViewModel> GetOrderedCollection()
		{
			var orderedCollection = new List<ProfileAttributeViewModel>();

			if (NonGroupedAttributes != null)
			{
				orderedCollection.AddRange(NonGroupedAttributes);
			}

			if (Groups != null)
			{
				foreach (var attributesGroup in Groups)
				{
					orderedCollection.AddRange(attributesGroup.Attributes);
				}
			}
			return orderedCollection;
		}

		public void ExpandAllGroupsWithInvalidAttributes()
		{
			// Invalid dynamic attributes are moved into NonGroupedAttributes, not into groups,
			// before the groups are checked.
			ShowInvalidDynamicAttributes();

			if (Groups != null)
			{
				// A group counts as having errors when any attribute is invalid, or is marked
				// PromptIfEmpty and has an empty value.
				var groupsWithErrors = Groups.Where(i => i.Attributes.Any(j => !j.IsValid || (j.Model.Definition.PromptIfEmpty && j.IsValueEmpty)));

				foreach (var group in groupsWithErrors)
				{
					group.IsExpanded = true;
				}
			}
		}

		public void ShowInvalidDynamicAttributes()
		{
			lock (dynamicAttributesChangeLocker)
			{
				// Undo the previous call: take earlier extracted attributes out of the ungrouped
				// list and hide any dynamic children shown under them.
				foreach (var invalidDynamicAttribute in shownInvalidDynamicAttributes)
				{
					NonGroupedAttributes.Remove(invalidDynamicAttribute);
					var collectionForAttribute = GetCollectionForAttribute(invalidDynamicAttribute);
					HideDynamicAttributesForAttribute(collectionForAttribute, invalidDynamicAttribute);
				}

				shownInvalidDynamicAttributes.Clear();

				// Re-place dynamic children for every placed attribute, so items just returned to
				// the pool that are still referenced go back under their parent.
				foreach (var attribute in GetOrderedCollection())
				{
					var attributesCollection = GetCollectionForAttribute(attribute);
					ShowDynamicAttributesForAttribute(attributesCollection, attribute);
				}

				// Whatever stays in the pool is hidden; the active and invalid ones are appended
				// to the end of the ungrouped list.
				var invalidDynamicAttributes = dynamicAttributes.Where(i => i.IsActive && !i.IsValid);
				foreach (var invalidDynamicAttribute in invalidDynamicAttributes)
				{
					// If the attribute's parent is itself still hidden in the pool, the parent is
					// appended just before the child.
					if (dynamicAttributes.Contains(invalidDynamicAttribute.ParentViewModel))
					{
						shownInvalidDynamicAttributes.Add(invalidDynamicAttribute.ParentViewModel);
						NonGroupedAttributes.Add(invalidDynamicAttribute.ParentViewModel);
						invalidDynamicAttribute.ParentViewModel.IsVisible = true;
					}

					shownInvalidDynamicAttributes.Add(invalidDynamicAttribute);
					NonGroupedAttributes.Add(invalidDynamicAttribute);
					invalidDynamicAttribute.IsVisible = true;
				}
			}
		}

		private void InitializeInternalCollections()
		{
			dynamicAttributesMapping = new Dictionary<int, List<ProfileAttributeViewModel>>();
			dynamicAttributes = new List<ProfileAttributeViewModel>();
			shownInvalidDynamicAttributes = new List<ProfileAttributeViewModel>();
		}

		private void InitializeDynamicAttributesSubscriptions(IEnumerable<ProfileAttributeViewModel> attributesCollection)
		{
			if (attributesCollection != null)
			{
				foreach (var item in attributesCollection)
				{
					// Completing the command passes the changed attribute to
					// RebuildDynamicAttributes; the command is disposed together with the item.
					item.LookupValuesChangedCommand = ReactiveCommand.Create().OnExecuteCompleted(
						data => RebuildDynamicAttributes((ProfileAttributeViewModel)data))
						.DisposeWith(item);
				}

				// Every attribute whose definition is dynamic starts in the hidden pool.
				dynamicAttributes.AddRange(attributesCollection?.Where(i => i.Model.Definition.IsDynamic));
			}
		}

		private void InitializeClearCommandSubscriptions()
		{
			// Set once now, then refreshed whenever the list's count changes.
			HasProfileAttributes = this.Any();
			CountChanged.Subscribe(_ =>
			{
				HasProfileAttributes = this.Any();
			});

			ClearProfileCommand = ReactiveCommandHelper.CreateSyncCommand(arg => ClearProfileValues());
		}

		private void ClearProfileValues()
		{
			// Clears every item of the flat list, including dynamic attributes hidden in the pool.
			using (var enumerator = GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.ClearAttributeValue();
				}
			}

			foreach (var invalidDynamicAttribute in shownInvalidDynamicAttributes)
			{
				NonGroupedAttributes.Remove(invalidDynamicAttribute);
			}

			shownInvalidDynamicAttributes.Clear();
		}

		private void BuildAttributesGroups(IEnumerable<ProfileAttributeViewModel> attributes, CabinetGroups groupsInfo)
		{
			// Dynamic attributes are not placed here; they enter the layout only through
			// ShowDynamicAttributesForAttribute.
			var attrs = attributes?.Where(i => !i.Model.Definition.IsDynamic).ToList();
			NonGroupedAttributes = new ObservableCollection<ProfileAttributeViewModel>();

			// Without groups info, each non-dynamic attribute goes to NonGroupedAttributes in
			// input order and Groups is left as it was.
			if (groupsInfo == null)
			{
				IsDataGrouped = false;
				BuildAttributesCollection(attrs, NonGroupedAttributes, attrs.Select(i => i.Model.Id).ToList());
				return;
			}

			IsDataGrouped = true;

			// With groups info, placement and order come from the id lists in groupsInfo;
			// attributes not listed are not placed.
			BuildAttributesCollection(attrs, NonGroupedAttributes, groupsInfo.NonGroupedAttributes.ToList());

			if (groupsInfo.Groups?.Any() == true)
			{
				Groups = new ObservableCollection<ProfileAttributesGroup>();

				foreach (var group in groupsInfo.Groups)
				{
					var attributesGroup = new ProfileAttributesGroup(group.Name, group.IsExpanded);
					var groupAttributes = group.GroupedAttributes.OrderBy(i => i.Order);
					BuildAttributesCollection(attrs, attributesGroup.Attributes, groupAttributes.Select(i => i.Id).ToList());

					// Groups that matched no attribute are dropped; if groupsInfo has no groups,
					// Groups is not assigned here.
					if (attributesGroup.Attributes.Any())
					{
						Groups.Add(attributesGroup);
					}
				}
			}
		}

		private void BuildAttributesCollection(IEnumerable<ProfileAttributeViewModel> attributes, IList<ProfileAttributeViewModel> attributesCollection, List<int> attributeIds)
		{
			// Order follows attributeIds; ids with no matching attribute are skipped.
			foreach (var id in attributeIds)
			{
				var attribute = attributes.FirstOrDefault(i => i.Model.Id == id);

				if (attribute != null)
				{
					AddAttributeToCollection(attributesCollection, attribute);
				}
			}
		}

		private void AddAttributeToCollection(IList<ProfileAttributeViewModel> attributesCollection, ProfileAttributeViewModel attribute)
		{
			// Added first, because ShowDynamicAttributesForAttribute inserts children right after
			// the attribute's index.
			attributesCollection.Add(attribute);
			lock (dynamicAttributesChangeLocker)
			{
				ShowDynamicAttributesForAttribute(attributesCollection, attribute);
			}
		}

		/// <summary>
		/// Hides the old dynamic chain of the changed attribute and shows a new one from its
		/// current lookup values. Every placed attribute is then rechecked, so dynamic attributes
		/// freed by the hide can return under other parents that still reference them.
		/// </summary>
		private void RebuildDynamicAttributes(ProfileAttributeViewModel attribute)
		{
			var attributesCollection = GetCollectionForAttribute(attribute);
			lock (dynamicAttributesChangeLocker)
			{
				HideDynamicAttributesForAttribute(attributesCollection, attribute);
				ShowDynamicAttributesForAttribute(attributesCollection, attribute);

				foreach (var orderedAttribute in GetOrderedCollection())
				{
					var orderedAttributesCollection = GetCollectionForAttribute(orderedAttribute);

					ShowDynamicAttributesForAttribute(orderedAttributesCollection, orderedAttribute);
				}

				// After showing, the pool holds only hidden attributes; their values are cleared
				// unless the definition sets RetainDynamicValue.
				foreach (var item in dynamicAttributes)
				{
					if (!item.Model.Definition.RetainDynamicValue)
					{
						item.ClearAttributeValue();
					}
				}
			}
		}

		/// <summary>
		/// Takes pool attributes whose ids appear in the attribute's lookup values and inserts them
		/// right after it. It then recurses, so each child's own dynamic attributes follow that
		/// child.
		/// </summary>
		private void ShowDynamicAttributesForAttribute(IList<ProfileAttributeViewModel> attributesCollection, ProfileAttributeViewModel attribute)
		{
			var dynamicAttributeMapping = GetDynamicAttributesForAttribute(dynamicAttributes, attribute);
			if (dynamicAttributeMapping?.Any() == true)
			{
				var inCollectionShift = 0;
				// Example: attribute at index 2 with two matching children puts them at 3 and 4,
				// keeping pool order through inCollectionShift.
				var index = attributesCollection.IndexOf(attribute) + 1;
				var newDynamicAttributes = new List<ProfileAttributeViewModel>();

				foreach (var dynamicAttribute in dynamicAttributeMapping)
				{
					// Attributes currently extracted to the ungrouped list as invalid stay where
					// they are.
					if (!shownInvalidDynamicAttributes.Contains(dynamicAttribute))
					{
						dynamicAttributes.Remove(dynamicAttribute);
						dynamicAttribute.IsVisible = true;
						attributesCollection.Insert(index + inCollectionShift, dynamicAttribute);

						newDynamicAttributes.Add(dynamicAttribute);
						inCollectionShift++;
					}
				}

				if (newDynamicAttributes.Any())
				{
					List<ProfileAttributeViewModel> attributes = null;
					// Merge into an existing entry without duplicates; otherwise the new list
					// itself becomes the entry.
					if (dynamicAttributesMapping.TryGetValue(attribute.Model.Id, out attributes))
					{
						var dynamicAttributesToAdd = newDynamicAttributes.Where(i => !attributes.Contains(i)).ToList();
						attributes.AddRange(dynamicAttributesToAdd);
					}
					else
					{
						dynamicAttributesMapping.Add(attribute.Model.Id, newDynamicAttributes);
					}

					foreach (var item in newDynamicAttributes)
					{
						ShowDynamicAttributesForAttribute(attributesCollection, item);
					}
				}
			}
		}

		/// <summary>
		/// Removes the mapped children from the collection, returns them hidden to the pool and
		/// drops the mapping entry. It then recurses so grandchildren are hidden too; the local
		/// list still holds the children after the entry is removed.
		/// </summary>
		private void HideDynamicAttributesForAttribute(IList<ProfileAttributeViewModel> attributesCollection, ProfileAttributeViewModel attribute)
		{
			var dynamicAttributesForAttribute = dynamicAttributesMapping.ContainsKey(attribute.Model.Id)
				? dynamicAttributesMapping[attribute.Model.Id] :
				null;

			if (dynamicAttributesForAttribute?.Any() == true)
			{
				foreach (var item in dynamicAttributesForAttribute)
				{
					attributesCollection.Remove(item);
					dynamicAttributes.Add(item);
					item.IsVisible = false;
					dynamicAttributesMapping.Remove(attribute.Model.Id);
				}

				foreach (var item in dynamicAttributesForAttribute)
				{
					HideDynamicAttributesForAttribute(attributesCollection, item);
				}
			}
		}

		/// <summary>
		/// Returns null when the attribute's lookup values list no dynamic ids; otherwise the
		/// subset of the given collection whose Model.Id is listed.
		/// </summary>
		private List<ProfileAttributeViewModel> GetDynamicAttributesForAttribute(IList<ProfileAttributeViewModel> dynamicAttributesCollection, ProfileAttributeViewModel attribute)
		{
			var relatedDynamicAttributes = GetDynamicAttributeIdsForAttribute(attribute);

			if (relatedDynamicAttributes?.Any() != true)
			{
				return null;
			}

			return dynamicAttributesCollection.Where(i => relatedDynamicAttributes.Contains(i.Model.Id)).ToList();
		}

		private List<int> GetDynamicAttributeIdsForAttribute(ProfileAttributeViewModel attribute)
		{
			var lookupValues = attribute.Model.LookupValues;

			// Gathers the dynamic attribute ids referenced by every entry of Model.LookupValues;
			// null when LookupValues is null.
			return lookupValues?.Where(i => i.DynamicAttributes != null)
				.SelectMany(i => i.DynamicAttributes).ToList();
		}

		/// <summary>
		/// The ungrouped list unless groups exist and the attribute is not in it; then the group
		/// holding it, or null when no group does.
		/// </summary>
		private ObservableCollection<ProfileAttributeViewModel> GetCollectionForAttribute(ProfileAttributeViewModel attribute)
		{
			if (Groups != null && !NonGroupedAttributes.Contains(attribute))
			{
				return Groups.FirstOrDefault(i => i.Attributes.Contains(attribute))?.Attributes;
			}

			return NonGroupedAttributes;
		}

		public IReactiveCommand<object> ClearProfileCommand { get; set; }

		public bool HasProfileAttributes
		{
			get { return hasProfileAttributes; }
			set { this.RaiseAndSetIfChanged(ref hasProfileAttributes, value); }
		}

		public ObservableCollection<ProfileAttributeViewModel> NonGroupedAttributes
		{
			get { return nonGroupedAttributes; }
			set { this.RaiseAndSetIfChanged(ref nonGroupedAttributes, value); }
		}

		public ObservableCollection<ProfileAttributesGroup> Groups
		{
			get { return groups; }
			set { this.RaiseAndSetIfChanged(ref groups, value); }
		}

		public bool IsDataGrouped
		{
			get { return isDataGrouped; }
			set { this.RaiseAndSetIfChanged(ref isDataGrouped, value); }
		}

		/// <summary>
		/// True while any dynamic attribute is still hidden in the pool; shown ones have left the
		/// pool and are not counted.
		/// </summary>
		public bool HasDynamicAttributes
		{
			get { return dynamicAttributes?.Any() == true; }
		}
	}

	/// <summary>
	/// A named set of attributes whose IsExpanded raises change notifications, so
	/// ExpandAllGroupsWithInvalidAttributes can open it.
	/// </summary>
	public class ProfileAttributesGroup : ReactiveObject
	{
		private bool isExpanded;

		public ProfileAttributesGroup(string groupName, bool isExpanded)
		{
			GroupName = groupName;
			IsExpanded = isExpanded;
			Attributes = new ObservableCollection<ProfileAttributeViewModel>();
		}

		public string GroupName { get; set; }

		public bool IsExpanded
		{
			get { return isExpanded; }
			set { this.RaiseAndSetIfChanged(ref isExpanded, value); }
		}

		public ObservableCollection<ProfileAttributeViewModel> Attributes { get; set; }
	}
}
