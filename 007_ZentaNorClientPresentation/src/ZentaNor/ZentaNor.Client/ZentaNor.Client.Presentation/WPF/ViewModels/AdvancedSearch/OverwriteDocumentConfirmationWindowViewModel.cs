/*
 * View model for a confirmation dialog shown when a document is about to be overwritten. The
 * constructor compares the selected item's extension with the chosen filter extension and picks
 * one of two messages. For a mismatch it also hides the replace choice. Any button runs
 * ButtonClickCommand, which stores the button's parameter as MessageResult and then closes the
 * dialog with true, so callers read MessageResult after the dialog returns.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;
using System;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class OverwriteDocumentConfirmationWindowViewModel : DialogReactiveObject
	{
		private const string NOTIFICATION_STATUS_WARNING_URI = "pack://application:,,,/ZentaNor;component/Images/Warning48.png";

		/// <summary>
		/// One frozen warning image is built on first use and shared by every instance of this
		/// dialog.
		/// </summary>
		private static readonly Lazy<BitmapImage> messageIcon = new Lazy<BitmapImage>(delegate
		{
			BitmapImage bitmapImage = new BitmapImage(new Uri(NOTIFICATION_STATUS_WARNING_URI));
			// A frozen BitmapImage cannot change, so the single cached instance can be used from
			// any thread.
			bitmapImage.Freeze();
			return bitmapImage;
		});

		public string Message { get; private set; }

		public BitmapSource MessageIcon => messageIcon.Value;

		public OverwriteConfirmationResult MessageResult { get; private set; }

		public IReactiveCommand<object> ButtonClickCommand { get; private set; }

		public bool IsReplaceVisible { get; private set; }

		public OverwriteDocumentConfirmationWindowViewModel(string documentName, Presentation.ViewModels.ItemContent.DirectoryContent.DirectoryContentItemViewModel selectedItem, DocumentTypeFilterItem selectedExtension)
		{
			// A mismatch is only detected when the selected item has a model; selectedExtension
			// must then be non-null. The comparison ignores case, so "DOCX" and "docx" count as
			// equal and lead to the plain overwrite message.
			if (selectedItem?.Model != null && !selectedItem.Model.Extension.Equals(selectedExtension.Extension, StringComparison.OrdinalIgnoreCase))
			{
				Message = string.Format(Resources.OverwriteDifferentExtensionsTextFormat, selectedItem.Model.Extension, selectedExtension.Extension);
				IsReplaceVisible = false;
			}
			else
			{
				Message = string.Format(Resources.OverwriteDocumentText, documentName);
				IsReplaceVisible = true;
			}
			// The command parameter is passed through unchanged to OnButtonClick.
			ButtonClickCommand = ReactiveCommand.Create().OnExecuteCompleted(OnButtonClick);
		}

		private void OnButtonClick(object result)
		{
			// The parameter must be a boxed OverwriteConfirmationResult; a null or another type
			// fails the unboxing cast here, before the dialog closes.
			MessageResult = (OverwriteConfirmationResult)result;
			CloseDialogCommand.Execute(true);
		}
	}
}
