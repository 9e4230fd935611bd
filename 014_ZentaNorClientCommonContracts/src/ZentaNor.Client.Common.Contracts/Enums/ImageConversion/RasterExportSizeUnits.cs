/*
 * Size units 0 to 2 (pixel, centimeter, inch), each with a second name.
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportSizeUnits
    {
        RasterPixel,
        RasterCm,
        RasterInch,
        Pixels = RasterPixel,
        Centimeters = RasterCm,
        Inches = RasterInch
    }
}
