/*
 * Bridges the Visio application's raster export settings and the add-in's own RasterExportSettings
 * model, and works out suggested resolution and size values for each export option. The Settings
 * object and the active page are fetched through ComRetryLaterInterceptionBehavior.Retry, and the
 * COM objects the methods collect are handed to the injected marshal wrapper for release in
 * finally blocks. GetSettings and SetSettings copy values in opposite directions, converting
 * between Visio interop enums and the add-in's enums by numeric cast. GetRasterExportSizeDefaults
 * measures the shapes on the active page and then calls GetRasterExportResolutionDefaults to turn
 * that extent into pixel values through DPI ratios.
 */
using ZentaNor.Client.Common.Contracts.Enums.ImageConversion;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.ImageConversion;
using ZentaNor.Client.Common.Contracts.Models.ImageConversion;
using ZentaNor.Client.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

namespace ZentaNor.Client.VisioAddIn
{
    public class RasterExportSettingsProvider : IRasterExportSettingsProvider
    {
        /// <summary>
        /// GetSettings, SetSettings and GetRasterExportSizeDefaults release their COM objects
        /// through this wrapper inside finally blocks, so an exception partway through still frees
        /// them.
        /// </summary>
        private readonly IMarshalWrapper marshalWrapper;

        public RasterExportSettingsProvider(IMarshalWrapper marshalWrapper)
        {
            this.marshalWrapper = marshalWrapper;
        }

        public RasterExportSettings GetSettings()
        {
            // The Settings COM object is fetched once and used for every read below, and it is
            // released in the finally block even if a read or a cast throws.
            var settings = ComRetryLaterInterceptionBehavior.Retry(() => Globals.ThisAddIn.Application.Settings);
            try
            {
                // Resolution and size come back through out parameters as kind, width, height and
                // units, unlike the other values, which are plain properties.
                settings.GetRasterExportResolution(out var rasterExportResolution, out var rasterExportResolutionWidth,
                                                   out var rasterExportResolutionHeight, out var rasterExportResolutionUnits);
                settings.GetRasterExportSize(out var rasterExportSize, out var rasterExportSizeWidth,
                                             out var rasterExportSizeHeight, out var rasterExportSizeUnits);

                // Interop enum values become the add-in's enums by numeric cast, so each pair of
                // enums must share the same underlying values. The nullable casts only wrap a
                // value that is already present, so these fields are never null here.
                return new RasterExportSettings
                {
                    RasterExportBackgroundColor = settings.RasterExportBackgroundColor,
                    RasterExportColorFormat = (RasterExportColorFormat?)settings.RasterExportColorFormat,
                    RasterExportColorReduction = (RasterExportColorReduction?)settings.RasterExportColorReduction,
                    RasterExportDataCompression = (RasterExportDataCompression?)settings.RasterExportDataCompression,
                    RasterExportDataFormat = (RasterExportDataFormat?)settings.RasterExportDataFormat,
                    RasterExportFlip = settings.RasterExportFlip,
                    RasterExportOperation = (RasterExportOperation?)settings.RasterExportOperation,
                    RasterExportQuality = settings.RasterExportQuality,
                    RasterExportResolution = (RasterExportResolution)rasterExportResolution,
                    RasterExportResolutionUnits = (RasterExportResolutionUnits)rasterExportResolutionUnits,
                    RasterExportResolutionWidth = rasterExportResolutionWidth,
                    RasterExportResolutionHeight = rasterExportResolutionHeight,
                    RasterExportRotation = settings.RasterExportRotation,
                    RasterExportSize = (RasterExportSize)rasterExportSize,
                    RasterExportSizeWidth = rasterExportSizeWidth,
                    RasterExportSizeHeight = rasterExportSizeHeight,
                    RasterExportSizeUnits = (RasterExportSizeUnits)rasterExportSizeUnits,
                    RasterExportTransparencyColor = settings.RasterExportTransparencyColor,
                    RasterExportUseTransparencyColor = settings.RasterExportUseTransparencyColor
                };
            }
            finally
            {
                marshalWrapper.ReleaseComObject(settings);
            }
        }

        public void SetSettings(RasterExportSettings settings)
        {
            // Uses the same fetch, use and release pattern as GetSettings, but writes in the other
            // direction.
            var visioSettings = ComRetryLaterInterceptionBehavior.Retry(() => Globals.ThisAddIn.Application.Settings);
            try
            {
                // Resolution and size go through the setter methods as whole groups, so kind,
                // width, height and units always change together.
                visioSettings.SetRasterExportResolution((Microsoft.Office.Interop.Visio.VisRasterExportResolution)settings.RasterExportResolution,
                                                 settings.RasterExportResolutionWidth, settings.RasterExportResolutionHeight,
                                                 (Microsoft.Office.Interop.Visio.VisRasterExportResolutionUnits)settings.RasterExportResolutionUnits);
                visioSettings.SetRasterExportSize((Microsoft.Office.Interop.Visio.VisRasterExportSize)settings.RasterExportSize,
                                                 settings.RasterExportSizeWidth, settings.RasterExportSizeHeight,
                                                 (Microsoft.Office.Interop.Visio.VisRasterExportSizeUnits)settings.RasterExportSizeUnits);
                // These three values are always written. The nullable ones below are written only
                // when they are set, so a null in the model leaves Visio's current value in place.
                visioSettings.RasterExportBackgroundColor = settings.RasterExportBackgroundColor;
                visioSettings.RasterExportFlip = settings.RasterExportFlip;
                visioSettings.RasterExportRotation = settings.RasterExportRotation;
                if(settings.RasterExportColorFormat.HasValue)
                    visioSettings.RasterExportColorFormat = (Microsoft.Office.Interop.Visio.VisRasterExportColorFormat)settings.RasterExportColorFormat;
                if (settings.RasterExportColorReduction.HasValue)
                    visioSettings.RasterExportColorReduction = (Microsoft.Office.Interop.Visio.VisRasterExportColorReduction)settings.RasterExportColorReduction;
                if (settings.RasterExportDataCompression.HasValue)
                    visioSettings.RasterExportDataCompression = (Microsoft.Office.Interop.Visio.VisRasterExportDataCompression)settings.RasterExportDataCompression;
                if (settings.RasterExportDataFormat.HasValue)
                    visioSettings.RasterExportDataFormat = (Microsoft.Office.Interop.Visio.VisRasterExportDataFormat)settings.RasterExportDataFormat;
                if (settings.RasterExportOperation.HasValue)
                    visioSettings.RasterExportOperation = (Microsoft.Office.Interop.Visio.VisRasterExportOperation)settings.RasterExportOperation;
                if (settings.RasterExportQuality.HasValue)
                    visioSettings.RasterExportQuality = (int)settings.RasterExportQuality;
                // Transparency color and its on/off flag are written as a pair: if either one is
                // null, neither is changed.
                if (settings.RasterExportTransparencyColor.HasValue && settings.RasterExportUseTransparencyColor.HasValue)
                {
                    visioSettings.RasterExportTransparencyColor = (uint)settings.RasterExportTransparencyColor;
                    visioSettings.RasterExportUseTransparencyColor = (bool)settings.RasterExportUseTransparencyColor;
                }

            }
            finally
            {
                marshalWrapper.ReleaseComObject(visioSettings);
            }
        }

        /// <summary>
        /// Gives a suggested width, height and units for a resolution kind. Units are DotsPerInch
        /// in every branch, and an undefined kind throws ArgumentOutOfRangeException.
        /// </summary>
        public void GetRasterExportResolutionDefaults(RasterExportResolution type, out double width, out double height, out RasterExportResolutionUnits units)
        {
            switch (type)
            {
                case RasterExportResolution.PrinterResolution:
                    // The active printer name from Visio selects which printer's resolution list
                    // PrinterSettings reads.
                    var printerName = ComRetryLaterInterceptionBehavior.Retry(() => Globals.ThisAddIn.Application.ActivePrinter);
                    var printerResolutions = new PrinterSettings { PrinterName = printerName }.PrinterResolutions.OfType<PrinterResolution>();
                    // Only a resolution of kind Custom carries real X/Y dot values. If the printer
                    // lists none, width and height fall back to 0, which
                    // GetRasterExportSizeDefaults checks for.
                    var resolution = printerResolutions.FirstOrDefault(customResolution => customResolution.Kind == PrinterResolutionKind.Custom);
                    width = resolution?.X ?? 0;
                    height = resolution?.Y ?? 0;
                    units = RasterExportResolutionUnits.DotsPerInch;
                    break;
                case RasterExportResolution.ScreenResolution:
                    // A zero window handle gives a Graphics for the screen, so DpiX and DpiY are
                    // the screen DPI. The using block disposes the Graphics once the values are
                    // copied.
                    using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                    {
                        width = graphics.DpiX;
                        height = graphics.DpiY;
                        units = RasterExportResolutionUnits.DotsPerInch;
                    }
                    break;
                case RasterExportResolution.DrawingResolution:
                    // Works like the screen case, but the DPI is measured through the handle of
                    // the active Visio drawing window.
                    using (var graphics = System.Drawing.Graphics.FromHwnd(new IntPtr(Globals.ThisAddIn.Application.ActiveWindow.WindowHandle32)))
                    {
                        width = graphics.DpiX;
                        height = graphics.DpiY;
                        units = RasterExportResolutionUnits.DotsPerInch;
                    }
                    break;
                // Custom resolution has no derived default; zeros mean no suggested value.
                case RasterExportResolution.CustomResolution:
                    width = 0.0;
                    height = 0.0;
                    units = RasterExportResolutionUnits.DotsPerInch;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Gives a suggested export size in pixels, based on the shapes on the active page. It
        /// scales by the page-to-drawing scale and by a DPI ratio that depends on the size kind.
        /// </summary>
        public void GetRasterExportSizeDefaults(RasterExportSize type, out double width, out double height, out RasterExportSizeUnits units)
        {
            // CustomSize returns zeros in Pixels before any COM object is touched.
            if (type == RasterExportSize.CustomSize)
            {
                width = 0.0;
                height = 0.0;
                units = RasterExportSizeUnits.Pixels;
                return;
            }

            // COM objects obtained below are added to this list so the finally block can release
            // them together.
            var oleComObjectsToRelease = new List<object>();

            var activePage = ComRetryLaterInterceptionBehavior.Retry(() => Globals.ThisAddIn.Application.ActivePage);
            oleComObjectsToRelease.Add(activePage);

            var pageSheet = activePage.PageSheet;
            oleComObjectsToRelease.Add(pageSheet);
            double pageScale = pageSheet.Cells["PageScale"].ResultIU;
            double drawingScale = pageSheet.Cells["DrawingScale"].ResultIU;
            // Measured extents are converted by the ratio of PageScale to DrawingScale. For
            // example, 1 and 4 give a factor of 0.25, so a 20-unit extent becomes 5.
            double sizeFactor = pageScale / drawingScale;

            try
            {
                // A fallback size of 5 by 3 is used when the page has no shapes, and it still goes
                // through the DPI factor and the rounding below.
                width = 5.0;
                height = 3.0;
                var shapes = activePage.Shapes;
                oleComObjectsToRelease.Add(shapes);
                if (shapes.Count > 0)
                {
                    // Each border starts at the opposite extreme, so the first shape always sets
                    // all four. Each paired distance holds the width or height of the shape whose
                    // pin set that border.
                    double leftBorder = double.MaxValue;
                    double leftBorderDistanceToCenter = 0.0;
                    double bottomBorder = double.MaxValue;
                    double bottomBorderDistanceToCenter = 0.0;
                    double rightBorder = double.MinValue;
                    double rightBorderDistanceToCenter = 0.0;
                    double topBorder = double.MinValue;
                    double topBorderDistanceToCenter = 0.0;

                    // Borders follow pin (centre) positions only. Because the comparisons are
                    // strict, the first shape found at an extreme pin keeps that border on a tie.
                    foreach (Microsoft.Office.Interop.Visio.Shape shape in activePage.Shapes.OfType<Microsoft.Office.Interop.Visio.Shape>())
                    {
                        oleComObjectsToRelease.Add(shape);
                        var shapeCenterX = shape.Cells["pinx"].ResultIU;
                        var shapeCenterY = shape.Cells["piny"].ResultIU;
                        if (shapeCenterX < leftBorder)
                        {
                            leftBorder = shapeCenterX;
                            leftBorderDistanceToCenter = shape.Cells["width"].ResultIU;
                        }
                        if (shapeCenterX > rightBorder)
                        {
                            rightBorder = shapeCenterX;
                            rightBorderDistanceToCenter = shape.Cells["width"].ResultIU;
                        }
                        if (shapeCenterY < bottomBorder)
                        {
                            bottomBorder = shapeCenterY;
                            bottomBorderDistanceToCenter = shape.Cells["height"].ResultIU;
                        }
                        if (shapeCenterY > topBorder)
                        {
                            topBorder = shapeCenterY;
                            topBorderDistanceToCenter = shape.Cells["height"].ResultIU;
                        }
                    }

                    // The extent runs from the leftmost pin minus half its shape's width to the
                    // rightmost pin plus half its shape's width. For example, pin X 1 with width 2
                    // and pin X 5 with width 4 give (5 + 2) - (1 - 1) = 7, times sizeFactor.
                    // Height uses pin Y and shape heights the same way.
                    width = (rightBorder + rightBorderDistanceToCenter / 2.0 - (leftBorder - leftBorderDistanceToCenter / 2.0)) * sizeFactor;
                    height = (topBorder + topBorderDistanceToCenter / 2.0 - (bottomBorder - bottomBorderDistanceToCenter / 2.0)) * sizeFactor;
                }
                // Drawing-window DPI is the numerator of both DPI ratios below. It is fetched
                // before the switch, so it is queried for every non-custom kind.
                GetRasterExportResolutionDefaults(RasterExportResolution.DrawingResolution, out double drawingResolutionX, out double drawingResolutionY, out RasterExportResolutionUnits _);
                double widthFactor = 1.0;
                double heightFactor = 1.0;
                switch (type)
                {
                    case RasterExportSize.ActivePrinterPaperSize:
                        GetRasterExportResolutionDefaults(RasterExportResolution.PrinterResolution, out double printerResolutionX, out double printerResolutionY, out RasterExportResolutionUnits _);
                        // The printer ratio is drawing DPI over printer DPI, for example 96 / 600
                        // = 0.16. A printer DPI of 0, meaning no Custom resolution was found,
                        // keeps the factor at 1.
                        widthFactor = printerResolutionX > 0 ? drawingResolutionX / printerResolutionX : 1.0;
                        heightFactor = printerResolutionY > 0 ? drawingResolutionY / printerResolutionY : 1.0;
                        goto case RasterExportSize.DrawingSize;
                    case RasterExportSize.EmbeddedPagePrintSetupPageSz:
                        GetRasterExportResolutionDefaults(RasterExportResolution.ScreenResolution, out double screenResolutionX, out double screenResolutionY, out RasterExportResolutionUnits _);
                        // The screen ratio is drawing DPI over screen DPI. Both ratio cases then
                        // jump to DrawingSize for the shared rounding.
                        widthFactor = drawingResolutionX / screenResolutionX;
                        heightFactor = drawingResolutionY / screenResolutionY;
                        goto case RasterExportSize.DrawingSize;
                    case RasterExportSize.DrawingSize:
                        // Truncates to three decimals, so 7.12389 becomes 7.123. When DrawingSize
                        // is chosen directly, both factors stay at 1.
                        width = Math.Floor(width * widthFactor * 1000) / 1000;
                        height = Math.Floor(height * heightFactor * 1000) / 1000;
                        units = RasterExportSizeUnits.Pixels;
                        break;
                    default:
                        // An unknown kind throws here, after the page has already been measured;
                        // the finally block still releases the collected objects.
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }

            }
            finally
            {
                marshalWrapper.ReleaseComObjects(oleComObjectsToRelease);
            }
        }
    }
}
