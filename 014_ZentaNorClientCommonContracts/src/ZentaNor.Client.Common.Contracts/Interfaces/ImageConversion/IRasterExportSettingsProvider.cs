/*
 * Gets and sets raster export settings. It also supplies default width, height and units for a
 * given resolution or size preset through out parameters.
 */
using ZentaNor.Client.Common.Contracts.Enums.ImageConversion;
using ZentaNor.Client.Common.Contracts.Models.ImageConversion;

namespace ZentaNor.Client.Common.Contracts.Interfaces.ImageConversion
{
    public interface IRasterExportSettingsProvider
    {
        RasterExportSettings GetSettings();

        void SetSettings(RasterExportSettings settings);

        /// <summary>
        /// Resolution and size use separate unit enums, so results from the two default methods are
        /// not interchangeable.
        /// </summary>
        void GetRasterExportResolutionDefaults(
            RasterExportResolution type,
            out double width,
            out double height,
            out RasterExportResolutionUnits units);

        void GetRasterExportSizeDefaults(
            RasterExportSize type,
            out double width,
            out double height,
            out RasterExportSizeUnits units);
    }
}
