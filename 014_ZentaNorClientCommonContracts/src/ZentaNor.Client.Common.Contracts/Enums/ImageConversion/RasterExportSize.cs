/*
 * Chooses the target size source for a raster export: four values, 0 to 3, each also under an
 * alias.
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportSize
    {
        RasterFitToScreenSize,
        RasterFitToPrinterSize,
        RasterFitToSourceSize,
        RasterFitToCustomSize,
        /// <summary>
        /// EmbeddedPagePrintSetupPageSz names the same value 0 as RasterFitToScreenSize.
        /// </summary>
        EmbeddedPagePrintSetupPageSz = RasterFitToScreenSize,
        ActivePrinterPaperSize = RasterFitToPrinterSize,
        DrawingSize = RasterFitToSourceSize,
        CustomSize = RasterFitToCustomSize,
    }
}
