/*
 * Chooses a button caption from the current directory items and the insert mode. The caption
 * offers insertion when file items exist, or when container items exist and the mode allows
 * containers. In every other case, including a missing collection, the Open caption is used.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;

namespace ZentaNor.Client.Presentation.Tools
{
	public class InsertAttachmentItemViewModelToCaptionConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			var directoryContentItemViewModels = values[0] as MtObservableCollection<DirectoryContentItemViewModel>;
			// The second binding value must be an InsertAttachmentType; the cast fails on anything
			// else.
			var insertAttachmentType = (InsertAttachmentType)values[1];
			var fileItemsModels = directoryContentItemViewModels?.OfType<FileItemViewModel>();
			var containers = directoryContentItemViewModels?.Where(i => i.IsContainer && StorageItemInfo.IsNdContainerItem(i.Model?.ItemType));

			// The && binds tighter than ||, so any file item is enough on its own; containers
			// count only in the All or ContainersOnly modes.
			return fileItemsModels?.Any() == true || (insertAttachmentType == InsertAttachmentType.All || insertAttachmentType == InsertAttachmentType.ContainersOnly) && containers?.Any() == true
				? Resources.InsertAttachmentButtonCaption
				: Resources.Open;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
