/*
 * Four color reduction choices; None is 3, so the default value is RasterAdaptive.
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportColorReduction
    {
        RasterAdaptive,
        RasterDiffusion,
        RasterHalftone,
        None
    }
}
