/*
 * Chooses the resolution source for a raster export: four values, 0 to 3, each reachable by two
 * names.
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportResolution
    {
        RasterUseScreenResolution,
        RasterUsePrinterResolution,
        RasterUseSourceResolution,
        RasterUseCustomResolution,
        /// <summary>
        /// Each of these names parses to the same number as its Raster counterpart.
        /// </summary>
        ScreenResolution = RasterUseScreenResolution,
        PrinterResolution = RasterUsePrinterResolution,
        DrawingResolution = RasterUseSourceResolution,
        CustomResolution = RasterUseCustomResolution
    }
}
