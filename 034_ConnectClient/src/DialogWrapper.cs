using System;
using System.Windows;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Extensibility
{
	/// <summary>
	/// Shows one of the client's windows as a dialog for a view model: the view model becomes the window's data context,
	/// a dialog view model gets the command that closes the window with its result, and the window lets the view model go
	/// when the wrapper is disposed.
	/// </summary>
	public class DialogWrapper<T> : IDisposable where T : Window
	{
		private readonly T window;
		private IDialogViewModel dialogViewModel;
		private bool closedByCommand;

		public DialogWrapper(T window, IInjectionContainer container)
		{
			this.window = window;
		}

		public bool? ShowDialog(object viewModel)
		{
			window.DataContext = viewModel;
			dialogViewModel = viewModel as IDialogViewModel;
			if (dialogViewModel != null)
			{
				var closeDialogCommand = ReactiveCommand.Create();
				closeDialogCommand.Subscribe(CloseWindow);
				dialogViewModel.CloseDialogCommand = closeDialogCommand;
				window.Closed += OnWindowClosed;
			}

			return window.ShowDialog();
		}

		public void Dispose()
		{
			window.Closed -= OnWindowClosed;
			if (dialogViewModel != null)
			{
				dialogViewModel.CloseDialogCommand = null;
			}

			window.DataContext = null;
		}

		// The command may run on any thread; the window is closed on its own.
		private void CloseWindow(object result)
		{
			window.Dispatcher.Invoke(() =>
			{
				closedByCommand = true;
				if (result is bool dialogResult)
				{
					window.DialogResult = dialogResult;
				}
				else
				{
					window.Close();
				}
			});
		}

		private void OnWindowClosed(object sender, EventArgs e)
		{
			dialogViewModel.IsForceClosed = !closedByCommand;
		}
	}
}
