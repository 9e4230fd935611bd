/*
 * Picks one of two comma-separated captions from the converter parameter for a directory listing:
 * the second when the listing has items but no file items, otherwise the first, which also covers
 * an empty listing or a value of another type.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;

namespace ZentaNor.Client.Presentation.Tools
{
	public class ItemViewModelToCaptionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var param = parameter.ToString().Split(new[] {','});

			var source = value as MtObservableCollection<DirectoryContentItemViewModel>;

			if (source != null)
			{
				if (source.Count == 0)
				{
					return param[0];
				}

				var filesCount = source.OfType<FileItemViewModel>();

				// With parameter "A,B", a listing that holds only non-file items returns "B".
				if (!filesCount.Any())
				{
					return param[1];
				}
			}

			return param[0];
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
