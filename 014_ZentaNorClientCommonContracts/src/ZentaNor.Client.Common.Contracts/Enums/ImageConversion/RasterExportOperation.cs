/*
 * Two export modes: RasterBaseline is 0 and the default, and RasterProgressive is 1.
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportOperation
    {
        RasterBaseline,
        RasterProgressive
    }
}
