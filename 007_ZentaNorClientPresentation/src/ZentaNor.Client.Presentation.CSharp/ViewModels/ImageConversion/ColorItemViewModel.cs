/*
 * Holds one OLE color value and keeps a WPF brush for it: the initial value and each change of
 * OleColor are converted to ARGB bytes and wrapped in a new SolidColorBrush.
 */
using System;
using System.Reactive;
using System.Windows.Media;
using ZentaNor.Client.Presentation.Extensions;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ImageConversion
{
	public class ColorItemViewModel : ViewModelReactiveObject
	{
		private uint oleColor;
		private SolidColorBrush colorBrush;

		public ColorItemViewModel()
		{
			this.WhenAnyValue(viewModel => viewModel.OleColor)
				.Subscribe(color =>
				{
					var colorDataBytes = color.OleColorToARGB();
					// Bytes 0 to 3 are passed as alpha, red, green and blue.
					ColorBrush = new SolidColorBrush(Color.FromArgb(colorDataBytes[0], colorDataBytes[1], colorDataBytes[2], colorDataBytes[3]));
				});
		}

		public uint OleColor
		{
			get => oleColor;
			set => this.RaiseAndSetIfChanged(ref oleColor, value);
		}

		public SolidColorBrush ColorBrush
		{
			get => colorBrush;
			private set => this.RaiseAndSetIfChanged(ref colorBrush, value);
		}
	}
}
