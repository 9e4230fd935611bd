/*
 * Wraps one storage item as a bindable list entry. Initialize stores the item and copies its name,
 * and from then on the Name setter writes each edit back into the wrapped item. Icons are looked
 * up from the item type on every read. The location path and the tooltip are built from
 * ServerPath, ShowRepositoryInPath and Name only while ShowLocationPath is set.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent
{
	public class DirectoryContentItemViewModel : ViewModelReactiveObject, IHierarchicalDisposable
	{
		private BitmapSource itemStatusImage;
		private StorageItemInfo model;
		private string name;

		public virtual void Initialize(StorageItemInfo itemInfo)
		{
			Model = itemInfo;
			// This assignment goes through the Name setter, so Model.Name is rewritten with its
			// own value. A null item leaves Name null.
			Name = Model?.Name;
		}

		public int ServerSideOrderingPosition { get; set; }

		public StorageItemInfo Model
		{
			get { return model; }
			// Replacing Model raises no change notification, so bindings on Identifier, Image and
			// LargeImage keep their old values.
			set { model = value; }
		}

		public virtual bool IsContainer
		{
			get { return true; }
		}

		public virtual bool ShowVersions
		{
			get { return false; }
		}

		public virtual string Identifier
		{
			// Identifier, Image and LargeImage read Model without a null check, so they need
			// Initialize to have run with a non-null item.
			get { return Model.Identifier; }
		}

		public virtual BitmapSource Image
		{
			get { return NdImageProvider.GetImage(Model.ItemType, true); }
		}

		public virtual BitmapSource LargeImage
		{
			get { return NdImageProvider.GetImage(Model.ItemType, false); }
		}

		public virtual BitmapSource ItemStatusImage
		{
			get { return itemStatusImage; }
			set { this.RaiseAndSetIfChanged(ref itemStatusImage, value); }
		}

		public string ServerPath { get; set; }

		public bool ShowLocationPath { get; set; }

		/// <summary>
		/// LocationPath and ToolTipText are computed on every read and raise no notification of
		/// their own. The two calls differ only in the last argument.
		/// </summary>
		public string LocationPath => ShowLocationPath
			? PathGeneratorHelper.GetRecentLocationPath(ServerPath, ShowRepositoryInPath, Name, false)
			: string.Empty;

		public string Name
		{
			get { return name; }
			set
			{
				// Model.Name is written before the change is raised, even when the value is
				// unchanged, so listeners already see the updated item.
				if (Model != null) Model.Name = value;
				this.RaiseAndSetIfChanged(ref name, value);
			}
		}

		public string ToolTipText => ShowLocationPath
			? PathGeneratorHelper.GetRecentLocationPath(ServerPath, ShowRepositoryInPath, Name, true)
			: Name;

		public string AutomationId
		{
			get
			{
				// With a null Model the result is just the suffix, because concatenation treats
				// null as an empty string.
				return Model?.Identifier + "DirectoryContentItem";
			}
		}

		public bool HasAttachments { get; protected set; }

		public bool ShowRepositoryInPath { get; set; }

		/// <summary>Gets whether the entry has no repository item behind it (nothing that the profile describes, so nothing to print).</summary>
		public bool IsUnsupportedByStandardProfile => Model == null;

		/// <summary>Gets or sets how many versions and attachments of the item are loaded for its context menu (0: not loaded yet).</summary>
		public int CurrentVersionsAndAttachmentsCount { get; set; }
	}
}
