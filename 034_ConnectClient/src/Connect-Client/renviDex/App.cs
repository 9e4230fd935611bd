/*
 * Shows the client's dialogs and message boxes on the application's dispatcher thread; each public
 * call goes through Dispatcher.Invoke, so a caller on another thread waits until the window
 * closes. The list of open dialogs lets a singleton dialog be brought forward instead of opened
 * twice, and answers whether any dialog is open. Dialog windows come from Container, which must be
 * set before the first dialog is shown. Before uploads are stopped, import uploads are checked
 * first, then the echoing's uploading documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Extensibility;
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using IWin32Window = System.Windows.Forms.IWin32Window;
using MessageBoxOptions = System.Windows.MessageBoxOptions;

namespace ZentaNor.Client
{
	/// <summary>
	/// The application of the host renviDex: shows the dialogs and message boxes of the client on its own thread and asks
	/// the user before uploads in progress are stopped.
	/// </summary>
	internal class App : Application, IDialogFactory, INotifyAboutOngoingUploads
	{
		/// <summary>
		/// Only read or changed inside Dispatcher.Invoke, so every access happens on the dispatcher
		/// thread.
		/// </summary>
		private readonly List<Window> activeDialogs = new List<Window>();

		public IInjectionContainer Container { get; set; }

		public bool? ShowDialog<T>(object viewModel, bool isSingleton = false) where T : Window
		{
			return ShowDialog<T>(null, viewModel, isSingleton);
		}

		public bool? ShowDialog<T>(IntPtr? parentWindowHandle, object viewModel, bool isSingleton = false) where T : Window
		{
			return Dispatcher.Invoke(() =>
			{
				// With isSingleton, an open dialog of type T is activated and the call returns
				// null without showing a second one.
				var shownWindow = isSingleton ? activeDialogs.OfType<T>().FirstOrDefault() : null;
				if (shownWindow != null)
				{
					shownWindow.Activate();
					return (bool?)null;
				}

				var window = Container.Resolve<T>();
				if (parentWindowHandle.HasValue)
				{
					// The owner is set by handle, so the dialog stays above a native window that
					// is not a WPF one.
					new WindowInteropHelper(window).Owner = parentWindowHandle.Value;
				}

				activeDialogs.Add(window);
				try
				{
					using (var dialogWrapper = new DialogWrapper<T>(window, Container))
					{
						return dialogWrapper.ShowDialog(viewModel);
					}
				}
				finally
				{
					// Removed even when showing throws, so HasActiveDialog does not keep answering
					// true.
					activeDialogs.Remove(window);
				}
			});
		}

		public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false)
		{
			// DefaultDesktopOnly is the option used to put the box on top.
			var options = isTopMost ? MessageBoxOptions.DefaultDesktopOnly : MessageBoxOptions.None;
			return Dispatcher.Invoke(() => MessageBox.Show(messageBoxText, caption, button, icon, defautResult, options));
		}

		public MessageBoxResult ShowMessageBoxWithOwner(IWin32Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None)
		{
			// The owner is not passed on; the box is shown as an ordinary, not top-most, message
			// box.
			return ShowMessageBox(message, caption, button, messageBoxImage, defautResult);
		}

		public bool HasActiveDialog()
		{
			return Dispatcher.Invoke(() => activeDialogs.Count > 0);
		}

		/// <returns><c>null</c> when nothing is being uploaded, else whether the user agreed to stop the uploads.</returns>
		public bool? ConfirmStopUploadingDocuments(bool isTopmost)
		{
			string customMessage = null;
			var documentImportOngoingUploads = Container.Resolve<IDocumentImportOngoingUploads>();
			// Import uploads give their own confirmation text; with only echoing uploads,
			// customMessage stays null. With neither, the method returns null and shows nothing.
			if (documentImportOngoingUploads.CheckForOngoingUploads())
			{
				customMessage = documentImportOngoingUploads.ConfirmationText;
			}
			else if (!Container.Resolve<IEchoingProcess>().HasUploadingStatesDocuments())
			{
				return null;
			}

			return ShowDialog<OngoingUploadsMessageWindow>(new OngoingUploadsMessageViewModel(isTopmost, customMessage));
		}
	}
}
