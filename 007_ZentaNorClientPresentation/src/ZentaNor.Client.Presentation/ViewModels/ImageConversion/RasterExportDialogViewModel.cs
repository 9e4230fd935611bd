/*
 * Holds the state of a dialog that edits raster export options for one file extension and stores
 * them through a settings provider. Initialize must be called once after construction. It reads
 * the stored settings, fills the comboboxes with the items that extension allows, sets which
 * option blocks are visible, loads size, resolution, colors and flips, and wires the reactive
 * rules. After that, picking a size or resolution preset reloads width, height and units from
 * provider defaults, picking new units rescales the numbers, and choosing a color format or
 * compression narrows the other choices. OkCommand collects the current values into a
 * RasterExportSettings, with options of hidden blocks left null, saves them and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Enums.ImageConversion;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.ImageConversion;
using ZentaNor.Client.Common.Contracts.Models.ImageConversion;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ImageConversion
{
    /// <summary>
    /// VM of dialog that provides options for <see cref="RasterExportType"/>.
    /// </summary>
    public class RasterExportDialogViewModel : DialogReactiveObject
    {
        /// <summary>
        /// Supplies the stored settings and the default width, height and units for each non-custom
        /// size and resolution preset. Only SaveSettingsAndClose writes settings back to it.
        /// </summary>
        private readonly IRasterExportSettingsProvider rasterExportSettingsProvider;
        private readonly ViewModelFactory viewModelFactory;
        /// <summary>
        /// Handed to every SubscribeUISafe call in this class, alongside each reactive handler.
        /// </summary>
        private readonly IExceptionLogger exceptionLogger;
        private string title;
        private bool isQualityBlockVisible;
        /// <summary>
        /// Nullable. A null value passes through the clamping in the Quality setter unchanged, and
        /// the saved quality is null whenever the quality block is hidden.
        /// </summary>
        private int? quality;
        private bool isTransparencyBlockVisible;
        /// <summary>
        /// Nullable so the settings can carry no value. Initialize shows a stored null as false,
        /// and saving writes null when the transparency block is hidden.
        /// </summary>
        private bool? useTransparencyColor;
        private bool flipVertical;
        private bool flipHorizontal;
        /// <summary>
        /// The resolution and size numbers are always in the unit currently selected in the
        /// matching units combobox. The unit-change subscriptions rescale them in place, so the
        /// numbers and the selected unit must change together.
        /// </summary>
        private double resolutionHeight;
        private double resolutionWidth;
        private double sizeHeight;
        private double sizeWidth;
        /// <summary>
        /// True only while the matching preset is the custom one. Only OnSizeTypeChanged and
        /// OnResolutionTypeChanged set these flags, which is why their setters are private.
        /// </summary>
        private bool isCustomSize;
        private bool isCustomResolution;
        /// <summary>
        /// Set at the very end of Initialize. A second Initialize call sees it and throws, so
        /// combobox items and subscriptions are never added twice.
        /// </summary>
        private bool isInitialized;
        private RasterExportSize sizeType;
        private RasterExportResolution resolutionType;

        /// <summary>
        /// Initializes a new instance of the <see cref="RasterExportDialogViewModel"/> class.
        /// </summary>
        /// <param name="rasterExportSettingsProvider">An instance of <see cref="IRasterExportSettingsProvider"/> to work with settings.</param>
        /// <param name="viewModelFactory">VM factory.</param>
        /// <param name="exceptionLogger">Exception logger instance.</param>
        public RasterExportDialogViewModel(
            IRasterExportSettingsProvider rasterExportSettingsProvider,
            ViewModelFactory viewModelFactory,
            IExceptionLogger exceptionLogger)
        {
            this.rasterExportSettingsProvider = rasterExportSettingsProvider;
            this.viewModelFactory = viewModelFactory;
            this.exceptionLogger = exceptionLogger;
            // Each child view model is registered with DisposeWith(this), so it is disposed along
            // with this view model. The comboboxes start empty; Initialize adds their items.
            SizeUnitsComboboxViewModel = viewModelFactory.CreateComboBoxViewModel<RasterExportSizeUnits>().DisposeWith(this);
            ResolutionUnitsComboboxViewModel = viewModelFactory.CreateComboBoxViewModel<RasterExportResolutionUnits>().DisposeWith(this);
            RotationComboBoxViewModel = viewModelFactory.CreateComboBoxViewModel<RasterExportRotation>().DisposeWith(this);
            RasterExportDataFormatViewModel = viewModelFactory.CreateComboBoxViewModel<RasterExportDataFormat>().DisposeWith(this);
            RasterExportDataCompressionViewModel = viewModelFactory.CreateComboBoxViewModel<RasterExportDataCompression>().DisposeWith(this);
            RasterExportColorReductionViewModel = viewModelFactory.CreateComboBoxViewModel<RasterExportColorReduction>().DisposeWith(this);
            RasterExportColorFormatViewModel = viewModelFactory.CreateComboBoxViewModel<RasterExportColorFormat>().DisposeWith(this);
            RasterExportOperationViewModel = viewModelFactory.CreateComboBoxViewModel<RasterExportOperation>().DisposeWith(this);
            // Both color pickers come from the same factory method. Only the caption and the
            // automation id base set here tell them apart.
            BackgroundColor = viewModelFactory.CreateColorPickerComboboxViewModel().DisposeWith(this);
            BackgroundColor.Caption = Resources.BackgroundColorCaption;
            BackgroundColor.AutomationIdBasePart = "BackgroundColorCombobox";
            TransparencyColor = viewModelFactory.CreateColorPickerComboboxViewModel().DisposeWith(this);
            TransparencyColor.Caption = Resources.TransparencyColorCaption;
            TransparencyColor.AutomationIdBasePart = "TransparencyColorCombobox";
            // The command has no guard condition. Each execution runs SaveSettingsAndClose, and
            // both the command and its subscription are tied to this view model's disposal.
            OkCommand = ReactiveCommand.Create().DisposeWith(this);
            OkCommand
                .SubscribeUISafe(
                    _ =>
                    {
                        SaveSettingsAndClose();
                    },
                    exceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Gets or sets title of the dialog.
        /// </summary>
        public string Title
        {
            get => title;
            set => this.RaiseAndSetIfChanged(ref title, value);
        }

        /// <summary>
        /// Gets or sets size type for new image.
        /// </summary>
        public RasterExportSize SizeType
        {
            get => sizeType;
            set => this.RaiseAndSetIfChanged(ref sizeType, value);
        }

        /// <summary>
        /// Gets or sets image width.
        /// </summary>
        public double SizeWidth
        {
            get => sizeWidth;
            set => this.RaiseAndSetIfChanged(ref sizeWidth, value);
        }

        /// <summary>
        /// Gets or sets image height.
        /// </summary>
        public double SizeHeight
        {
            get => sizeHeight;
            set => this.RaiseAndSetIfChanged(ref sizeHeight, value);
        }

        /// <summary>
        /// Gets or sets view model of <see cref="SizeType"/> combobox.
        /// </summary>
        public ComboBoxViewModel<RasterExportSizeUnits> SizeUnitsComboboxViewModel { get; set; }

        /// <summary>
        /// Gets a value indicating whether <see cref="SizeType"/> combobox is in custom state.
        /// </summary>
        public bool IsCustomSize
        {
            get => isCustomSize;
            private set => this.RaiseAndSetIfChanged(ref isCustomSize, value);
        }

        /// <summary>
        /// Gets or sets resolution type for new image.
        /// </summary>
        public RasterExportResolution ResolutionType
        {
            get => resolutionType;
            set => this.RaiseAndSetIfChanged(ref resolutionType, value);
        }

        /// <summary>
        /// Gets or sets image horizontal resolution.
        /// </summary>
        public double ResolutionWidth
        {
            get => resolutionWidth;
            set => this.RaiseAndSetIfChanged(ref resolutionWidth, value);
        }

        /// <summary>
        /// Gets or sets image vertical resolution.
        /// </summary>
        public double ResolutionHeight
        {
            get => resolutionHeight;
            set => this.RaiseAndSetIfChanged(ref resolutionHeight, value);
        }

        /// <summary>
        /// Gets or sets view model of <see cref="ResolutionType"/> combobox.
        /// </summary>
        public ComboBoxViewModel<RasterExportResolutionUnits> ResolutionUnitsComboboxViewModel { get; set; }

        /// <summary>
        /// Gets a value indicating whether <see cref="ResolutionType"/> combobox is in custom state.
        /// </summary>
        public bool IsCustomResolution
        {
            get => isCustomResolution;
            private set => this.RaiseAndSetIfChanged(ref isCustomResolution, value);
        }

        /// <summary>
        /// Gets or sets view model of <see cref="RasterExportRotation"/> combobox.
        /// </summary>
        public ComboBoxViewModel<RasterExportRotation> RotationComboBoxViewModel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the image should be horizontally flipped.
        /// </summary>
        public bool FlipHorizontal
        {
            get => flipHorizontal;
            set => this.RaiseAndSetIfChanged(ref flipHorizontal, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the image should be vertically flipped.
        /// </summary>
        public bool FlipVertical
        {
            get => flipVertical;
            set => this.RaiseAndSetIfChanged(ref flipVertical, value);
        }

        /// <summary>
        /// Gets or sets VM of <see cref="RasterExportDataFormat"/> combobox.
        /// </summary>
        public ComboBoxViewModel<RasterExportDataFormat> RasterExportDataFormatViewModel { get; set; }

        /// <summary>
        /// Gets or sets VM of <see cref="RasterExportDataCompression"/> combobox.
        /// </summary>
        public ComboBoxViewModel<RasterExportDataCompression> RasterExportDataCompressionViewModel { get; set; }

        /// <summary>
        /// Gets or sets VM of <see cref="RasterExportOperation"/> combobox.
        /// </summary>
        public ComboBoxViewModel<RasterExportOperation> RasterExportOperationViewModel { get; set; }

        /// <summary>
        /// Gets or sets VM of <see cref="RasterExportColorFormat"/> combobox.
        /// </summary>
        public ComboBoxViewModel<RasterExportColorFormat> RasterExportColorFormatViewModel { get; set; }

        /// <summary>
        /// Gets or sets VM of <see cref="RasterExportColorReduction"/> combobox.
        /// </summary>
        public ComboBoxViewModel<RasterExportColorReduction> RasterExportColorReductionViewModel { get; set; }

        /// <summary>
        /// Gets or sets VM of background color combobox.
        /// </summary>
        public ColorPickerComboboxViewModel BackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets VM of transparency color combobox.
        /// </summary>
        public ColorPickerComboboxViewModel TransparencyColor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether transparency color should be used.
        /// </summary>
        public bool? UseTransparencyColor
        {
            get => useTransparencyColor;
            set => this.RaiseAndSetIfChanged(ref useTransparencyColor, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether transparency block is visible.
        /// </summary>
        public bool IsTransparencyBlockVisible
        {
            get => isTransparencyBlockVisible;
            set => this.RaiseAndSetIfChanged(ref isTransparencyBlockVisible, value);
        }

        /// <summary>
        /// Gets or sets image quality for jpeg files.
        /// </summary>
        public int? Quality
        {
            get => quality;
            set
            {
                // Out-of-range values are clamped by assigning the bound back through this same
                // setter, which then stores and notifies once for the clamped value. For example,
                // 150 becomes 100 and -5 becomes 0.
                if (value > 100)
                {
                    Quality = 100;
                    return;
                }

                // A lifted comparison with null is false, so a null value skips both checks and is
                // stored as null.
                if (value < 0)
                {
                    Quality = 0;
                    return;
                }

                this.RaiseAndSetIfChanged(ref quality, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether quality block is visible.
        /// </summary>
        public bool IsQualityBlockVisible
        {
            get => isQualityBlockVisible;
            set => this.RaiseAndSetIfChanged(ref isQualityBlockVisible, value);
        }

        /// <summary>
        /// Gets or sets command to accept selection and send image to client.
        /// </summary>
        public IReactiveCommand<object> OkCommand { get; set; }

        /// <summary>
        /// Applies a newly chosen size preset. The custom preset keeps the width, height and units
        /// as the user typed them and only raises the custom flag. Any other preset replaces all
        /// three with the provider's defaults for that preset.
        /// </summary>
        private void OnSizeTypeChanged(RasterExportSize type)
        {
            if (type == RasterExportSize.RasterFitToCustomSize)
            {
                IsCustomSize = true;
                return;
            }

            // The provider returns the preset's width and height in its own units. They are only
            // correct once the units combobox shows those units too.
            rasterExportSettingsProvider.GetRasterExportSizeDefaults(type, out var width, out var height, out var units);

            // Units are selected before width and height are assigned. Selecting the units may
            // trigger the size-unit conversion subscription, which rescales the old numbers. The
            // assignments that follow then overwrite that result with the defaults, so the final
            // numbers match the provider exactly.
            SizeUnitsComboboxViewModel.SelectItem(units);
            SizeWidth = width;
            SizeHeight = height;

            IsCustomSize = false;
        }

        /// <summary>
        /// Applies a newly chosen resolution preset the same way. The custom preset keeps the
        /// current values and raises the flag; any other preset loads width, height and units from
        /// the provider.
        /// </summary>
        private void OnResolutionTypeChanged(RasterExportResolution type)
        {
            if (type == RasterExportResolution.RasterUseCustomResolution)
            {
                IsCustomResolution = true;
                return;
            }

            rasterExportSettingsProvider.GetRasterExportResolutionDefaults(type, out var width, out var height, out var units);

            // Units are selected first for the same reason as for size. The resolution-unit
            // subscription would rescale the old values, and the default values assigned next
            // replace that result.
            ResolutionUnitsComboboxViewModel.SelectItem(units);
            ResolutionWidth = width;
            ResolutionHeight = height;

            IsCustomResolution = false;
        }

        /// <summary>
        /// Builds a settings object from the current state, hands it to the provider, and closes
        /// the dialog with a true result. It runs only from OkCommand.
        /// </summary>
        private void SaveSettingsAndClose()
        {
            // The two checkboxes are combined bitwise, starting from no flip. With both checked
            // the result is RasterFlipHorizontal | RasterFlipVertical, which Initialize splits
            // back with HasFlag.
            var rasterExportFlip = RasterExportFlip.RasterNoFlip;

            if (FlipHorizontal)
            {
                rasterExportFlip |= RasterExportFlip.RasterFlipHorizontal;
            }

            if (FlipVertical)
            {
                rasterExportFlip |= RasterExportFlip.RasterFlipVertical;
            }

            // Size, resolution, background color and rotation are always written, and their
            // comboboxes must have a selected item here. Transparency, data format, compression,
            // color format, operation and quality are written only when their block is visible for
            // this extension and are null otherwise. A color reduction of None is also saved as
            // null, so "no reduction" and "not applicable" are stored alike.
            var settings = new RasterExportSettings
            {
                RasterExportSize = SizeType,
                RasterExportSizeUnits = SizeUnitsComboboxViewModel.SelectedItem.ItemValue,
                RasterExportSizeWidth = SizeWidth,
                RasterExportSizeHeight = SizeHeight,
                RasterExportResolution = ResolutionType,
                RasterExportResolutionUnits = ResolutionUnitsComboboxViewModel.SelectedItem.ItemValue,
                RasterExportResolutionWidth = ResolutionWidth,
                RasterExportResolutionHeight = ResolutionHeight,
                RasterExportBackgroundColor = BackgroundColor.SelectedColor.OleColor,
                RasterExportTransparencyColor = IsTransparencyBlockVisible
                ? TransparencyColor.SelectedColor?.OleColor
                : null,
                RasterExportUseTransparencyColor = IsTransparencyBlockVisible
                ? UseTransparencyColor
                : null,
                RasterExportRotation = RotationComboBoxViewModel.SelectedItem.ItemValue,
                RasterExportFlip = rasterExportFlip,
                RasterExportDataFormat = RasterExportDataFormatViewModel.IsVisible
                ? RasterExportDataFormatViewModel.SelectedItem?.ItemValue
                : null,
                RasterExportColorReduction = RasterExportColorReductionViewModel.IsVisible &&
                                                  RasterExportColorReductionViewModel.SelectedItem.ItemValue !=
                                                  RasterExportColorReduction.None
                ? RasterExportColorReductionViewModel.SelectedItem?.ItemValue
                : null,
                RasterExportDataCompression = RasterExportDataCompressionViewModel.IsVisible
                ? RasterExportDataCompressionViewModel.SelectedItem?.ItemValue
                : null,
                RasterExportColorFormat = RasterExportColorFormatViewModel.IsVisible
                ? RasterExportColorFormatViewModel.SelectedItem?.ItemValue
                : null,
                RasterExportOperation = RasterExportOperationViewModel.IsVisible
                    ? RasterExportOperationViewModel.SelectedItem?.ItemValue
                    : null,
                RasterExportQuality = IsQualityBlockVisible
                ? Quality
                : null,
            };

            // Settings are stored before the dialog is closed. If SetSettings throws, the close is
            // never reached.
            rasterExportSettingsProvider.SetSettings(settings);

            // Closes through the inherited close command with true as the dialog result.
            CloseDialogCommand.Execute(true);
        }

        /// <summary>
        /// Initializes current view model.
        /// </summary>
        /// <param name="extension">Exported file extension.</param>
        public void Initialize(string extension)
        {
            if (isInitialized)
            {
                throw new InvalidOperationException();
            }

            // The settings are read once, and every step below works from this same snapshot.
            var settings = rasterExportSettingsProvider.GetSettings();

            // For "tif" the title is built with "TIF".
            Title = GetTitle(extension);
            // The rules between color format, compression and color reduction are wired before
            // LoadComboboxesValues selects the stored values. That way the stored selections can
            // already pass through those rules, for example a stored tif Group4 compression
            // limiting color formats to bi-level.
            InitializeComboboxesSubscriptions(extension);
            LoadComboboxesValues(extension, settings);
            // Visibility is set after the items are loaded. SaveSettingsAndClose relies on these
            // flags to decide which options are saved as null.
            InitializeGeneralOptionsVisibility(extension);
            InitializeColorPickersValues(settings);
            // This comes after the comboboxes are loaded because the size-unit subscription
            // created inside reads the currently selected size unit as its starting point.
            InitializeSizeAndResolution(settings);

            BackgroundColor.SelectColor(settings.RasterExportBackgroundColor);
            // A stored null for the checkbox is shown as unchecked.
            UseTransparencyColor = settings.RasterExportUseTransparencyColor ?? false;

            // Without a stored transparency color, the picker keeps the color it started with.
            if (settings.RasterExportTransparencyColor.HasValue)
            {
                TransparencyColor.SelectColor(settings.RasterExportTransparencyColor.Value);
            }

            // Each checkbox is read from its own bit, so a stored value with both bits set checks
            // both boxes.
            FlipHorizontal = settings.RasterExportFlip.HasFlag(RasterExportFlip.RasterFlipHorizontal);

            FlipVertical = settings.RasterExportFlip.HasFlag(RasterExportFlip.RasterFlipVertical);

            // This goes through the clamping setter, so a stored value outside 0 to 100 is brought
            // into range and a null stays null.
            Quality = settings.RasterExportQuality;

            isInitialized = true;
        }

        /// <summary>
        /// Loads the stored size and resolution, then subscribes to later preset and unit changes.
        /// For the custom preset the stored width and height are used as they are. For any other
        /// preset the handler is called directly to load the provider defaults, because its
        /// subscription does not exist yet.
        /// </summary>
        private void InitializeSizeAndResolution(RasterExportSettings settings)
        {
            SizeType = settings.RasterExportSize;
            if (settings.RasterExportSize == RasterExportSize.RasterFitToCustomSize)
            {
                SizeWidth = settings.RasterExportSizeWidth;
                SizeHeight = settings.RasterExportSizeHeight;
            }
            else
            {
                // The SizeType assignment above did not reach OnSizeTypeChanged, since that
                // subscription is created only further down.
                OnSizeTypeChanged(SizeType);
            }

            ResolutionType = settings.RasterExportResolution;
            if (settings.RasterExportResolution == RasterExportResolution.RasterUseCustomResolution)
            {
                ResolutionWidth = settings.RasterExportResolutionWidth;
                ResolutionHeight = settings.RasterExportResolutionHeight;
            }
            else
            {
                // Loads resolution defaults and units for a non-custom preset in the same way as
                // for size.
                OnResolutionTypeChanged(ResolutionType);
            }

            // ObservableForProperty reports only later changes, not the current value. These
            // handlers therefore run only when the user picks a different preset, not for the
            // values loaded above.
            this
                .ObservableForProperty(viewModel => viewModel.ResolutionType)
                .SubscribeUISafe(
                    type => OnResolutionTypeChanged(type.Value),
                    exceptionLogger);

            this
                .ObservableForProperty(viewModel => viewModel.SizeType)
                .SubscribeUISafe(
                    type => OnSizeTypeChanged(type.Value),
                    exceptionLogger);

            // Converts both resolution numbers when the unit changes, using the new unit to decide
            // the direction. Switching to pixels per cm multiplies by 1/2.54, so 300 ppi becomes
            // about 118.11. Switching to pixels per inch multiplies by 2.54, so 118.11 becomes
            // 300. Any other unit value throws.
            ResolutionUnitsComboboxViewModel
                .ValueChanged
                .SubscribeUISafe(
                    value =>
                    {
                        double conversionMultiplier;
                        switch (value)
                        {
                            case RasterExportResolutionUnits.RasterPixelsPerCm:
                                conversionMultiplier = 0.39370078740157477;
                                break;
                            case RasterExportResolutionUnits.RasterPixelsPerInch:
                                conversionMultiplier = 2.54;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        // Width and height are scaled separately with the same factor, so a
                        // non-square resolution keeps its ratio.
                        ResolutionWidth *= conversionMultiplier;
                        ResolutionHeight *= conversionMultiplier;
                    },
                    exceptionLogger);

            // Pairs each size-unit change with the unit before it. StartWith seeds the sequence
            // with the unit selected now, and Buffer(2, 1) emits overlapping windows of two. A
            // change from pixels to inches therefore arrives as [RasterPixel, RasterInch]. Nothing
            // is emitted until the first change, and a size unit must already be selected when
            // this line runs.
            SizeUnitsComboboxViewModel
                .ValueChanged
                .StartWith(SizeUnitsComboboxViewModel.SelectedItem.ItemValue)
                .Buffer(2, 1)
                .SubscribeUISafe(
                    values =>
                    {
                        var oldValue = values[0];
                        // The new unit chooses the conversion method, and the old unit tells that
                        // method what the current numbers mean.
                        switch (values[1])
                        {
                            case RasterExportSizeUnits.RasterPixel:
                                ConvertSizeToPixels(oldValue);
                                break;
                            case RasterExportSizeUnits.RasterCm:
                                ConvertSizeToCm(oldValue);
                                break;
                            case RasterExportSizeUnits.RasterInch:
                                ConvertSizeToInches(oldValue);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    },
                    exceptionLogger);
        }

        /// <summary>
        /// Inserts the extension, upper-cased, into the title format. A null extension throws here,
        /// before any other setup is done.
        /// </summary>
        private string GetTitle(string extension) => string.Format(
            Resources.RasterExportSettingsDialogTitleFormat,
            extension.ToUpperInvariant());

        /// <summary>
        /// Wires the rules between comboboxes for the given extension. Matching is exact and
        /// case-sensitive, so "PNG" throws ArgumentException. gif and jpg get no rules.
        /// </summary>
        private void InitializeComboboxesSubscriptions(string extension)
        {
            switch (extension)
            {
                case "png":
                    ConfigureColorFormatSubscriptions(new List<RasterExportColorFormat>
                    {
                        RasterExportColorFormat.Raster24Bit,
                    });
                    break;
                case "tif":
                    // For tif, only the none and LZW compressions allow every color format. Any
                    // other compression disables all format items except bi-level and selects
                    // bi-level. Choosing none or LZW again re-enables all formats but keeps the
                    // current selection.
                    RasterExportDataCompressionViewModel
                        .ValueChanged
                        .SubscribeUISafe(
                            value =>
                            {
                                if (value == RasterExportDataCompression.RasterNone ||
                                    value == RasterExportDataCompression.RasterLZW)
                                {
                                    RasterExportColorFormatViewModel.EnableItems(_ => true);
                                }
                                else
                                {
                                    RasterExportColorFormatViewModel.DisableItems(itemValue =>
                                        !itemValue.Equals(RasterExportColorFormat.RasterBiLevel));
                                    RasterExportColorFormatViewModel.SelectItem(
                                        RasterExportColorFormat.RasterBiLevel);
                                }
                            },
                            exceptionLogger);
                    // tif, like png, treats 24-bit as a format that takes no color reduction. bmp
                    // adds 16-bit to that list.
                    ConfigureColorFormatSubscriptions(new List<RasterExportColorFormat>
                    {
                        RasterExportColorFormat.Raster24Bit,
                    });
                    break;
                case "bmp":
                    ConfigureColorFormatSubscriptions(new List<RasterExportColorFormat>
                    {
                        RasterExportColorFormat.Raster24Bit,
                        RasterExportColorFormat.Raster16Bit,
                    });
                    break;
                case "gif":
                case "jpg":
                    break;
                default:
                    throw new ArgumentException($"'{extension}' is not supported", nameof(extension));
            }
        }

        /// <summary>
        /// Converts the current size to pixels from the given old unit, using the selected
        /// resolution as pixels per unit of length. Width uses the horizontal resolution and height
        /// the vertical one. For example, 8.5 × 11 inches at 300 ppi becomes 2550 × 3300 pixels.
        /// </summary>
        private void ConvertSizeToPixels(RasterExportSizeUnits oldUnits)
        {
            double conversionMultiplierWidth = 1;
            double conversionMultiplierHeight = 1;
            var resolutionUnit = ResolutionUnitsComboboxViewModel.SelectedItem.ItemValue;
            switch (oldUnits)
            {
                case RasterExportSizeUnits.RasterInch:
                    conversionMultiplierWidth = ResolutionWidth;
                    conversionMultiplierHeight = ResolutionHeight;
                    // With a per-inch resolution the multiplier is already pixels per inch.
                    if (resolutionUnit == RasterExportResolutionUnits.RasterPixelsPerInch)
                    {
                        // dpi is already in inches
                        break;
                    }

                    // inches => cm[dpc]
                    conversionMultiplierWidth *= 2.54;
                    // A per-cm resolution is turned into per-inch: 118.11 ppcm × 2.54 ≈ 300 pixels
                    // per inch.
                    conversionMultiplierHeight *= 2.54;
                    break;

                case RasterExportSizeUnits.RasterCm:
                    conversionMultiplierWidth = ResolutionWidth;
                    conversionMultiplierHeight = ResolutionHeight;
                    // With a per-cm resolution, 21 cm × 118.11 ppcm ≈ 2480 pixels.
                    if (resolutionUnit == RasterExportResolutionUnits.RasterPixelsPerCm)
                    {
                        // dpc is already in cm
                        break;
                    }

                    // cm => inches[dpi]
                    conversionMultiplierWidth /= 2.54;
                    // A per-inch resolution is turned into per-cm: 300 ppi / 2.54 ≈ 118.11 pixels
                    // per cm.
                    conversionMultiplierHeight /= 2.54;
                    break;

                // Pixels to pixels keeps both multipliers at 1, so the values are unchanged.
                case RasterExportSizeUnits.RasterPixel:
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(oldUnits), oldUnits, null);
            }

            SizeWidth *= conversionMultiplierWidth;
            SizeHeight *= conversionMultiplierHeight;
        }

        /// <summary>
        /// Converts the current size to inches from the given old unit. From pixels it divides by
        /// pixels per inch, so 2550 pixels at 300 ppi becomes 8.5 inches. A resolution of zero
        /// makes the multiplier infinite.
        /// </summary>
        private void ConvertSizeToInches(RasterExportSizeUnits oldUnits)
        {
            double conversionMultiplierWidth = 1;
            double conversionMultiplierHeight = 1;
            var resolutionUnit = ResolutionUnitsComboboxViewModel.SelectedItem.ItemValue;
            switch (oldUnits)
            {
                case RasterExportSizeUnits.RasterPixel:
                    conversionMultiplierWidth = 1 / ResolutionWidth;
                    // we need axa = number[pixels] => axa = (inches[dpm] / dpm) * [pixels]; where a = 1 / dpm is side of one pixel and number[pixels] = 1; 
                    conversionMultiplierHeight = 1 / ResolutionHeight;
                    // With a per-cm resolution, the extra division by 2.54 gives the same result
                    // as per-inch: 1 / (118.11 × 2.54) ≈ 1/300.
                    if (resolutionUnit == RasterExportResolutionUnits.RasterPixelsPerCm)
                    {
                        // conversion from cm[dpc] to inches[dpi]
                        conversionMultiplierWidth /= 2.54;
                        conversionMultiplierHeight /= 2.54;
                    }

                    break;

                case RasterExportSizeUnits.RasterCm:
                    // From cm the factor is 1/2.54 and does not depend on resolution. For example,
                    // 21 cm becomes about 8.27 inches.
                    conversionMultiplierHeight = conversionMultiplierWidth = 0.39370078740157477;
                    /*
                     * Same as for pixels, but inches[n] = cm[n] * (inches[dpm] / cm[dpc])
                     */
                    break;

                case RasterExportSizeUnits.RasterInch:
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(oldUnits), oldUnits, null);
            }

            SizeWidth *= conversionMultiplierWidth;
            SizeHeight *= conversionMultiplierHeight;
        }

        /// <summary>
        /// Converts the current size to cm from the given old unit. From pixels it divides by
        /// pixels per cm, so 2480 pixels at 118.11 ppcm is about 21 cm. A resolution of zero makes
        /// the multiplier infinite.
        /// </summary>
        private void ConvertSizeToCm(RasterExportSizeUnits oldUnits)
        {
            double conversionMultiplierWidth = 1;
            double conversionMultiplierHeight = 1;
            var resolutionUnit = ResolutionUnitsComboboxViewModel.SelectedItem.ItemValue;
            switch (oldUnits)
            {
                case RasterExportSizeUnits.RasterPixel:
                    conversionMultiplierWidth = 1 / ResolutionWidth;
                    // we need axa = number[pixels] => axa = (cm[dpc] / dpc) * [pixels]; where a = 1 / dpc is side of one pixel and number[pixels] = 1    
                    conversionMultiplierHeight = 1 / ResolutionHeight;
                    
                    // With a per-inch resolution, 2.54 / ppi is the side of one pixel in cm. For
                    // example, 2550 pixels × 2.54 / 300 = 21.59 cm.
                    if (resolutionUnit == RasterExportResolutionUnits.RasterPixelsPerInch)
                    {
                        // conversion from inches[dpi] to cm[dpc]
                        conversionMultiplierWidth *= 2.54;
                        conversionMultiplierHeight *= 2.54;
                    }

                    break;

                case RasterExportSizeUnits.RasterInch:
                    // From inches the factor is 2.54 and does not depend on resolution. For
                    // example, 11 inches becomes 27.94 cm.
                    conversionMultiplierHeight = conversionMultiplierWidth = 2.54;
                    /*
                     * Same as for pixels, but cm[n] = inches[n] * (cm[dpc] / inches[dpi])
                     */
                    break;

                case RasterExportSizeUnits.RasterCm:
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(oldUnits), oldUnits, null);
            }

            SizeWidth *= conversionMultiplierWidth;
            SizeHeight *= conversionMultiplierHeight;
        }

        /// <summary>
        /// Ties color reduction to the chosen color format. A format listed as non-reducible locks
        /// the reduction to None and disables the combobox. For example, on png, choosing 24-bit
        /// forces None. Later choosing 256 colors re-enables the combobox, selects adaptive and
        /// disables the None item.
        /// </summary>
        private void ConfigureColorFormatSubscriptions(IEnumerable<RasterExportColorFormat> nonReducibleFormats)
        {
            RasterExportColorFormatViewModel
                .ValueChanged
                .SubscribeUISafe(value =>
                    {
                        if (nonReducibleFormats.Contains(value))
                        {
                            // The None item is enabled before it is selected, because gif and
                            // earlier runs of this handler may have disabled it.
                            RasterExportColorReductionViewModel.EnableItems(
                                RasterExportColorReduction.None);
                            RasterExportColorReductionViewModel.SelectItem(RasterExportColorReduction.None);
                            // Disabling the whole combobox keeps the reduction at None while this
                            // format stays selected.
                            RasterExportColorReductionViewModel.IsEnabled = false;
                            return;
                        }

                        // This acts only on the change from disabled to enabled. Moving between
                        // two reducible formats leaves the user's reduction choice untouched.
                        if (!RasterExportColorReductionViewModel.IsEnabled)
                        {
                            RasterExportColorReductionViewModel.IsEnabled = true;
                            RasterExportColorReductionViewModel.SelectItem(
                                RasterExportColorReduction.RasterAdaptive);
                            RasterExportColorReductionViewModel.DisableItems(
                                RasterExportColorReduction.None);
                        }
                    },
                    exceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Fills the extension's own comboboxes, then the rotation and unit comboboxes shared by
        /// every extension, and finally applies the stored selections. An unsupported extension
        /// throws before any shared items are added.
        /// </summary>
        private void LoadComboboxesValues(string extension, RasterExportSettings settings)
        {
            switch (extension)
            {
                case "gif":
                    AddDataFormatItems();
                    AddColorReductionItems();
                    // gif has no color format items, since that combobox is hidden for it. Its
                    // None reduction is disabled from the start, so some actual reduction must be
                    // chosen.
                    RasterExportColorReductionViewModel.DisableItems(RasterExportColorReduction.None);
                    break;

                case "jpg":
                    // For jpg only baseline operation and RGB color format can be chosen. The
                    // other entries are listed but disabled.
                    RasterExportOperationViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportOperation>
                    {
                        ItemValue = RasterExportOperation.RasterBaseline,
                        Text = Resources.BaselineText,
                    });
                    RasterExportOperationViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportOperation>
                    {
                        ItemValue = RasterExportOperation.RasterProgressive,
                        Text = Resources.ProgressiveText,
                        IsEnabled = false,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.RasterRGB,
                        Text = Resources.RgbColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.RasterYCC,
                        Text = Resources.YccColorFormatText,
                        IsEnabled = false,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.RasterGrayScale,
                        Text = Resources.GrayScaleColorFormatText,
                        IsEnabled = false,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.RasterCMYK,
                        Text = Resources.CmykColorFormatText,
                        IsEnabled = false,
                    });
                    break;

                case "png":
                    AddDataFormatItems();
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.RasterBiLevel,
                        Text = Resources.BiLevelColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster16Color,
                        Text = Resources.Color16ColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster256Color,
                        Text = Resources.Color256ColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster24Bit,
                        Text = Resources.Bit24ColorFormatText,
                    });
                    AddColorReductionItems();
                    break;

                case "tif":
                    // The tif compression items are offered in the order shown. Its rule above
                    // treats only none and LZW as compatible with every color format.
                    RasterExportDataCompressionViewModel.Items.Add(
                        new ComboBoxItemViewModel<RasterExportDataCompression>
                        {
                            ItemValue = RasterExportDataCompression.RasterNone,
                            Text = Resources.NoneCaption,
                        });
                    RasterExportDataCompressionViewModel.Items.Add(
                        new ComboBoxItemViewModel<RasterExportDataCompression>
                        {
                            ItemValue = RasterExportDataCompression.RasterGroup3,
                            Text = Resources.Group3DataCompressionText,
                        });
                    RasterExportDataCompressionViewModel.Items.Add(
                        new ComboBoxItemViewModel<RasterExportDataCompression>
                        {
                            ItemValue = RasterExportDataCompression.RasterPackbits,
                            Text = Resources.PackbitsDataCompressionText,
                        });
                    RasterExportDataCompressionViewModel.Items.Add(
                        new ComboBoxItemViewModel<RasterExportDataCompression>
                        {
                            ItemValue = RasterExportDataCompression.RasterGroup4,
                            Text = Resources.Group4DataCompressionText,
                        });
                    RasterExportDataCompressionViewModel.Items.Add(
                        new ComboBoxItemViewModel<RasterExportDataCompression>
                        {
                            ItemValue = RasterExportDataCompression.RasterLZW,
                            Text = Resources.LzwDataCompressionText,
                        });
                    RasterExportDataCompressionViewModel.Items.Add(
                        new ComboBoxItemViewModel<RasterExportDataCompression>
                        {
                            ItemValue = RasterExportDataCompression.RasterModifiedHuffman,
                            Text = Resources.ModifiedHuffmanDataCompressionText,
                        });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.RasterBiLevel,
                        Text = Resources.BiLevelColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster24Bit,
                        Text = Resources.Bit24ColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster16Color,
                        Text = Resources.Color16ColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster16ColorGrayScale,
                        Text = Resources.Color16GrayScaleColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster256Color,
                        Text = Resources.Color256ColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster256ColorGrayScale,
                        Text = Resources.Color256GrayScaleColorFormatText,
                    });

                    AddColorReductionItems();
                    break;

                case "bmp":
                    // bmp lists RLE compression only as a disabled entry, so none is the only
                    // usable compression.
                    RasterExportDataCompressionViewModel.Items.Add(
                        new ComboBoxItemViewModel<RasterExportDataCompression>
                        {
                            ItemValue = RasterExportDataCompression.RasterNone,
                            Text = Resources.NoneCaption,
                        });
                    RasterExportDataCompressionViewModel.Items.Add(
                        new ComboBoxItemViewModel<RasterExportDataCompression>
                        {
                            ItemValue = RasterExportDataCompression.RasterRLE,
                            Text = Resources.RleDataCompressionText,
                            IsEnabled = false,
                        });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.RasterBiLevel,
                        Text = Resources.BiLevelColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster16Color,
                        Text = Resources.Color16ColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster256Color,
                        Text = Resources.Color256ColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster16Bit,
                        Text = Resources.Bit16ColorFormatText,
                    });
                    RasterExportColorFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportColorFormat>
                    {
                        ItemValue = RasterExportColorFormat.Raster24Bit,
                        Text = Resources.Bit24ColorFormatText,
                    });
                    AddColorReductionItems();
                    break;

                default:
                    throw new ArgumentException($"'{extension}' is not supported", nameof(extension));
            }

            // Rotation, resolution units and size units are the same for every extension.
            RotationComboBoxViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportRotation>
            {
                ItemValue = RasterExportRotation.RasterNoRotation,
                Text = Resources.NoRotationText,
            });
            RotationComboBoxViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportRotation>
            {
                ItemValue = RasterExportRotation.RasterRotateLeft,
                Text = Resources.RotateLeftText,
            });
            RotationComboBoxViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportRotation>
            {
                ItemValue = RasterExportRotation.RasterRotateRight,
                Text = Resources.RotateRightText,
            });

            ResolutionUnitsComboboxViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportResolutionUnits>
            {
                ItemValue = RasterExportResolutionUnits.RasterPixelsPerInch,
                Text = Resources.PixelsPerInchResolutionUnitText,
            });
            ResolutionUnitsComboboxViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportResolutionUnits>
            {
                ItemValue = RasterExportResolutionUnits.RasterPixelsPerCm,
                Text = Resources.PixelsPerCmResolutionUnitText,
            });

            SizeUnitsComboboxViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportSizeUnits>
            {
                ItemValue = RasterExportSizeUnits.RasterPixel,
                Text = Resources.PixelSizeUnitText,
            });
            SizeUnitsComboboxViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportSizeUnits>
            {
                ItemValue = RasterExportSizeUnits.RasterInch,
                Text = Resources.InchSizeUnitText,
            });
            SizeUnitsComboboxViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportSizeUnits>
            {
                ItemValue = RasterExportSizeUnits.RasterCm,
                Text = Resources.CmSizeUnitText,
            });

            // Optional stored selections are applied only when present; otherwise the combobox
            // keeps its initial state.
            if (settings.RasterExportColorFormat.HasValue)
            {
                RasterExportColorFormatViewModel.SelectItem(settings.RasterExportColorFormat.Value);
            }

            if (settings.RasterExportColorReduction.HasValue)
            {
                RasterExportColorReductionViewModel.SelectItem(settings.RasterExportColorReduction.Value);
            }

            if (settings.RasterExportDataCompression.HasValue)
            {
                RasterExportDataCompressionViewModel.SelectItem(settings.RasterExportDataCompression.Value);
            }

            if (settings.RasterExportDataFormat.HasValue)
            {
                RasterExportDataFormatViewModel.SelectItem(settings.RasterExportDataFormat.Value);
            }

            if (settings.RasterExportOperation.HasValue)
            {
                RasterExportOperationViewModel.SelectItem(settings.RasterExportOperation.Value);
            }

            // Resolution units, rotation and size units are selected without a HasValue check. The
            // size-unit selection must exist before InitializeSizeAndResolution reads it.
            ResolutionUnitsComboboxViewModel.SelectItem(settings.RasterExportResolutionUnits);
            RotationComboBoxViewModel.SelectItem(settings.RasterExportRotation);
            SizeUnitsComboboxViewModel.SelectItem(settings.RasterExportSizeUnits);
        }

        /// <summary>
        /// Adds the None reduction followed by the three reduction methods. gif, png, tif and bmp
        /// all use this method.
        /// </summary>
        private void AddColorReductionItems()
        {
            RasterExportColorReductionViewModel.Items.Add(
                new ComboBoxItemViewModel<RasterExportColorReduction>
                {
                    ItemValue = RasterExportColorReduction.None,
                    Text = Resources.NoneCaption,
                });
            RasterExportColorReductionViewModel.Items.Add(
                new ComboBoxItemViewModel<RasterExportColorReduction>
                {
                    ItemValue = RasterExportColorReduction.RasterAdaptive,
                    Text = Resources.AdaptiveColorReductionText,
                });
            RasterExportColorReductionViewModel.Items.Add(
                new ComboBoxItemViewModel<RasterExportColorReduction>
                {
                    ItemValue = RasterExportColorReduction.RasterDiffusion,
                    Text = Resources.DiffusionColorReductionText,
                });
            RasterExportColorReductionViewModel.Items.Add(
                new ComboBoxItemViewModel<RasterExportColorReduction>
                {
                    ItemValue = RasterExportColorReduction.RasterHalftone,
                    Text = Resources.HalftoneColorReductionText,
                });
        }

        /// <summary>
        /// Adds the non-interlaced and interlaced items. Only gif and png use them, which matches
        /// the data format combobox being visible only for those two.
        /// </summary>
        private void AddDataFormatItems()
        {
            RasterExportDataFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportDataFormat>
            {
                ItemValue = RasterExportDataFormat.RasterNonInterlace,
                Text = Resources.NonInterlaceText,
            });
            RasterExportDataFormatViewModel.Items.Add(new ComboBoxItemViewModel<RasterExportDataFormat>
            {
                ItemValue = RasterExportDataFormat.RasterInterlace,
                Text = Resources.InterlaceText,
            });
        }

        /// <summary>
        /// Sets which option blocks show for each extension. Quality shows only for jpg,
        /// transparency only for gif and png, data format only for gif and png, compression only
        /// for tif and bmp, and operation only for jpg. SaveSettingsAndClose reads these same flags
        /// to decide what to store as null.
        /// </summary>
        private void InitializeGeneralOptionsVisibility(string extension)
        {
            switch (extension)
            {
                case "gif":
                    RasterExportDataFormatViewModel.IsVisible = true;
                    RasterExportDataCompressionViewModel.IsVisible = false;
                    RasterExportOperationViewModel.IsVisible = false;
                    RasterExportColorFormatViewModel.IsVisible = false;
                    RasterExportColorReductionViewModel.IsVisible = true;
                    IsTransparencyBlockVisible = true;
                    IsQualityBlockVisible = false;
                    break;

                case "jpg":
                    RasterExportDataFormatViewModel.IsVisible = false;
                    RasterExportDataCompressionViewModel.IsVisible = false;
                    RasterExportOperationViewModel.IsVisible = true;
                    RasterExportColorFormatViewModel.IsVisible = true;
                    RasterExportColorReductionViewModel.IsVisible = false;
                    IsTransparencyBlockVisible = false;
                    IsQualityBlockVisible = true;
                    break;

                case "png":
                    RasterExportDataFormatViewModel.IsVisible = true;
                    RasterExportDataCompressionViewModel.IsVisible = false;
                    RasterExportOperationViewModel.IsVisible = false;
                    RasterExportColorFormatViewModel.IsVisible = true;
                    RasterExportColorReductionViewModel.IsVisible = true;
                    IsTransparencyBlockVisible = true;
                    IsQualityBlockVisible = false;
                    break;

                case "tif":
                    RasterExportDataFormatViewModel.IsVisible = false;
                    RasterExportDataCompressionViewModel.IsVisible = true;
                    RasterExportOperationViewModel.IsVisible = false;
                    RasterExportColorFormatViewModel.IsVisible = true;
                    RasterExportColorReductionViewModel.IsVisible = true;
                    IsTransparencyBlockVisible = false;
                    IsQualityBlockVisible = false;
                    break;

                case "bmp":
                    RasterExportDataFormatViewModel.IsVisible = false;
                    RasterExportDataCompressionViewModel.IsVisible = true;
                    RasterExportOperationViewModel.IsVisible = false;
                    RasterExportColorFormatViewModel.IsVisible = true;
                    RasterExportColorReductionViewModel.IsVisible = true;
                    IsTransparencyBlockVisible = false;
                    IsQualityBlockVisible = false;
                    break;

                default:
                    throw new ArgumentException($"'{extension}' is not supported", nameof(extension));
            }
        }

        /// <summary>
        /// Selects the stored colors in both pickers. The transparency picker is changed only when
        /// a transparency color is stored, while the background color is always applied.
        /// </summary>
        private void InitializeColorPickersValues(RasterExportSettings settings)
        {
            if (settings.RasterExportTransparencyColor.HasValue)
            {
                TransparencyColor.SelectColor(settings.RasterExportTransparencyColor.Value);
            }

            BackgroundColor.SelectColor(settings.RasterExportBackgroundColor);
        }
    }
}
