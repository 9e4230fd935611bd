/*
 * Backs a color picker dialog: Initialize turns an OLE color into a WPF Color for editing,
 * SelectedOleColor converts the edited Color back, and OK closes the dialog with a true result.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Media;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Extensions;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ImageConversion
{
	public class ColorPickerViewModel : DialogReactiveObject
	{
		private readonly IExceptionLogger exceptionLogger;

		public ColorPickerViewModel(IExceptionLogger exceptionLogger)
		{
			this.exceptionLogger = exceptionLogger;
			OkButtonCommand = ReactiveCommand.Create().DisposeWith(this);
			OkButtonCommand.SubscribeSafe(_ =>
			{
				CloseDialogCommand.Execute(true);
			}, this.exceptionLogger);
		}

		public void Initialize(uint originalColor)
		{
			var colorBytes = originalColor.OleColorToARGB();
			// Bytes 0 to 3 become alpha, red, green and blue.
			SelectedColor = Color.FromArgb(colorBytes[0], colorBytes[1], colorBytes[2], colorBytes[3]);
		}

		/// <summary>
		/// Computed on each read, so it reflects the latest edit to SelectedColor.
		/// </summary>
		public uint SelectedOleColor => SelectedColor.ToOleColor();

		public Color SelectedColor { get; set; }

		public IReactiveCommand<object> OkButtonCommand { get; private set; }

	}
}
