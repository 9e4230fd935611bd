/*
 * Three rotation choices numbered 0 to 2; RasterNoRotation is the default.
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportRotation
    {
        RasterNoRotation,
        RasterRotateLeft,
        RasterRotateRight
    }
}
