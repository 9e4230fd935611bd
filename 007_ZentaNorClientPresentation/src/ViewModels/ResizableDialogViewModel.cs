/*
 * Remembers each dialog's size between sessions, keyed by the dialog type's name. Initialize reads
 * stored width and height through the file-explorer adapter into bindable nullable properties, and
 * SaveDialogVisualParametersCommand writes the current values back under the same name. Load and
 * save failures are swallowed, so a size problem never disrupts the dialog.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class ResizableDialogViewModel: ViewModelReactiveObject
	{
		/// <summary>
		/// Storage key taken from the type name; stays null if Initialize was never called.
		/// </summary>
		private String dialogName;
		private Double? dialogWidth;
		private Double? dialogHeight;
		private readonly INdFileExplorerAdapter ndFileExplorerAdapter;

		public ResizableDialogViewModel(INdFileExplorerAdapter ndFileExplorerAdapter, IExceptionLogger exceptionLogger)
		{
			this.ndFileExplorerAdapter = ndFileExplorerAdapter;
			this.SaveDialogVisualParametersCommand = ReactiveCommand.Create();
			this.SaveDialogVisualParametersCommand.SubscribeSafe(a => this.SaveDialogViewProperties(), exceptionLogger).DisposeWith(this);
		}

		public void Initialize(Type dialogType)
		{
			try
			{
				// Set before loading so a later save still has its key even if the load throws.
				this.dialogName = dialogType.Name;
				DialogVisualParameters dialogVisualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(dialogType.Name);
				// With no stored parameters both sizes become null, leaving sizing to the view.
				DialogWidth = dialogVisualParameters?.Width;
				DialogHeight = dialogVisualParameters?.Height;
			}
			catch
			{
				// ignored
			}
		}

		private void SaveDialogViewProperties()
		{
			try
			{
				// If either dimension is null, Value throws and the catch swallows it, so nothing
				// is saved.
				this.ndFileExplorerAdapter.SaveDialogViewProperties(this.dialogName, new DialogVisualParameters {Width = DialogWidth.Value, Height = DialogHeight.Value});
			}
			catch
			{
				// ignored
			}
		}

		public Double? DialogWidth
		{
			get => this.dialogWidth;
			set => this.RaiseAndSetIfChanged(ref this.dialogWidth, value);
		}

		public Double? DialogHeight
		{
			get => this.dialogHeight;
			set => this.RaiseAndSetIfChanged(ref this.dialogHeight, value);
		}

		public IReactiveCommand<Object> SaveDialogVisualParametersCommand { get; }
	}
}
