/*
 * Backs a color combobox with a list of default colors from a provider and a list of recent colors
 * shared by every instance. Three commands open the drop-down, take an item from it, or open a
 * custom color dialog. SelectColor, which the dialog path also calls, reuses a known color item or
 * creates a new one and appends it to the recent colors. HasAnyRecentColors follows changes to the
 * shared recent list through a handler that Dispose detaches.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views.ImageConversion;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ImageConversion
{
	public class ColorPickerComboboxViewModel : ViewModelReactiveObject
	{
		/// <summary>
		/// Static and lazy: one recent-colors collection per process, created on first access with
		/// the main-thread scheduler; a color added through one combobox appears in all of them.
		/// </summary>
		private static Lazy<SynchronizedObservableCollection<ColorItemViewModel>> recentColors = new Lazy<SynchronizedObservableCollection<ColorItemViewModel>>(() => new SynchronizedObservableCollection<ColorItemViewModel>(ReactiveUI.RxApp.MainThreadScheduler));
		private readonly ViewModelFactory viewModelFactory;
		private readonly IDefaultColorsProvider defaultColorsProvider;
		private readonly IExceptionLogger exceptionLogger;
		private readonly IDialogFactory dialogFactory;
		private ObservableCollection<ColorItemViewModel> defaultColors;
		private ColorItemViewModel selectedColor;
		private bool hasAnyRecentColors;
		private string caption;
		private bool isDropDownOpened;


		public ColorPickerComboboxViewModel(ViewModelFactory viewModelFactory, IDefaultColorsProvider defaultColorsProvider, IExceptionLogger exceptionLogger, IDialogFactory dialogFactory)
		{
			this.viewModelFactory = viewModelFactory;
			this.defaultColorsProvider = defaultColorsProvider;
			this.exceptionLogger = exceptionLogger;
			this.dialogFactory = dialogFactory;

			defaultColors = new ObservableCollection<ColorItemViewModel>(this.defaultColorsProvider.GetDefaultColors().Select(viewModelFactory.CreateColorItemViewModel));
			// The static collection keeps a reference to this handler, and so to this instance,
			// until Dispose detaches it.
			RecentColors.CollectionChanged += RecentColorsOnCollectionChanged;
			// Sets the starting value, since the handler only sees later changes.
			HasAnyRecentColors = RecentColors.Any();

			ShowDropdown = ReactiveCommand.Create().DisposeWith(this);
			ShowDropdown.SubscribeUISafe(value =>
			{
				IsDropDownOpened = true;
			}, exceptionLogger).DisposeWith(this);

			SelectItem = ReactiveCommand.Create().DisposeWith(this);
			SelectItem.SubscribeUISafe(value =>
			{
				SelectedColor = value as ColorItemViewModel;
				IsDropDownOpened = false;
			}, exceptionLogger).DisposeWith(this);

			PickCustomColor = ReactiveCommand.Create().DisposeWith(this);
			PickCustomColor.SubscribeUISafe(_ =>
			{
				
				// The dialog starts from the current selection's color; the chosen color is
				// applied only when the dialog returns true, and the drop-down closes either way.
				var colorPickerViewModel = this.viewModelFactory.CreateColorPickerViewModel(SelectedColor.OleColor);
				var result = this.dialogFactory.ShowDialog<ColorPickerDialog>(colorPickerViewModel);
				if (result == true)
				{
					SelectColor(colorPickerViewModel.SelectedOleColor);
				}
				IsDropDownOpened = false;

			}, exceptionLogger).DisposeWith(this);

		}

		/// <summary>
		/// Matches the exact OleColor, searching the default colors first and then the recent ones,
		/// so picking a color that is already a default adds nothing to the recent list; an unknown
		/// color gets a new item appended to the recent list before it is selected.
		/// </summary>
		public void SelectColor(uint color)
		{
			var item = DefaultColors.FirstOrDefault(item => item.OleColor == color) ?? RecentColors.FirstOrDefault(item => item.OleColor == color);
			if (item == null)
			{
				item = viewModelFactory.CreateColorItemViewModel(color);
				RecentColors.Add(item);
			}
			SelectedColor = item;
		}

		private void RecentColorsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			HasAnyRecentColors = e.NewItems.Count > 0;
		}

		public override void Dispose()
		{
			// Detached before base disposal so the shared collection no longer holds this
			// instance.
			RecentColors.CollectionChanged -= RecentColorsOnCollectionChanged;
			base.Dispose();
		}

		public ColorItemViewModel SelectedColor
		{
			get => selectedColor;
			set => this.RaiseAndSetIfChanged(ref selectedColor, value);
		}

		public ObservableCollection<ColorItemViewModel> DefaultColors
		{
			get => defaultColors;
			set => this.RaiseAndSetIfChanged(ref defaultColors, value);
		}

		/// <summary>
		/// Every instance returns the same shared collection.
		/// </summary>
		public ObservableCollection<ColorItemViewModel> RecentColors => recentColors.Value;

		public string AutomationIdBasePart { get; set; }

		public bool HasAnyRecentColors
		{
			get => hasAnyRecentColors;
			set => this.RaiseAndSetIfChanged(ref hasAnyRecentColors, value);
		}

		public string Caption
		{
			get => caption;
			set => this.RaiseAndSetIfChanged(ref caption, value);
		}

		public bool IsDropDownOpened
		{
			get => isDropDownOpened;
			set => this.RaiseAndSetIfChanged(ref isDropDownOpened, value);
		}

		public IReactiveCommand<object> PickCustomColor { get; set; }

		public IReactiveCommand<object> SelectItem { get; set; }

		public IReactiveCommand<object> ShowDropdown { get; set; }
	}
}
