/*
 * Represents a disabled, non-container tree entry with a fixed id and no icon. It is built with
 * its parent and the extra false flag passed to the base constructor. It offers no children: any
 * attempt to load them throws NotSupportedException.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class WaitItemViewModel : ItemViewModel
	{
		private const string ID = "WaitItemViewModel";

		public WaitItemViewModel(IUnityContainer conatiner,
								INdFileExplorerAdapter adapter,
								ItemViewModel parent)
			: base(conatiner, adapter, null, parent, false)
		{
		}

		protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
		{
			// This entry has no children to load, so every call throws.
			throw new NotSupportedException();
		}

		protected override BitmapSource CreateImage(bool smallIcon)
		{
			return null;
		}

		public override bool IsContainer
		{
			// Always false, so this entry is treated as a leaf.
			get { return false; }
		}

		public override bool IsEnabled
		{
			// Always false, so this entry is disabled.
			get { return false; }
		}

		public override string Id
		{
			get { return ID; }
		}
	}
}
