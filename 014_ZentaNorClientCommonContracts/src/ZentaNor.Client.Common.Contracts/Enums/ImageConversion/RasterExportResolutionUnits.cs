/*
 * Two resolution units: 0 has three names (RasterPixelsPerInch, PixelsPerInch, DotsPerInch), and 1
 * has two.
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportResolutionUnits
    {
        RasterPixelsPerInch,
        RasterPixelsPerCm,
        PixelsPerInch = RasterPixelsPerInch,
        DotsPerInch = RasterPixelsPerInch,
        PixelsPerCentimeter = RasterPixelsPerCm
    }
}
