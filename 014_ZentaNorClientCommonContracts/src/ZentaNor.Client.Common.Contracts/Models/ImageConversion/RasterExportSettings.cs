/*
 * Carries the options for exporting an image as a raster. Resolution and output size are each
 * given by an enum, a height, a width and a unit. Format, compression, colour handling, operation,
 * rotation, flip, background and transparency colours and quality complete the set.
 */
namespace ZentaNor.Client.Common.Contracts.Models.ImageConversion
{
    using Enums.ImageConversion;

    public class RasterExportSettings
    {
        public RasterExportResolution RasterExportResolution { get; set; }

        public double RasterExportResolutionHeight { get; set; }

        public double RasterExportResolutionWidth { get; set; }

        public RasterExportResolutionUnits RasterExportResolutionUnits { get; set; }

        public RasterExportSize RasterExportSize { get; set; }

        public double RasterExportSizeHeight { get; set; }

        public double RasterExportSizeWidth { get; set; }

        public RasterExportSizeUnits RasterExportSizeUnits { get; set; }

        /// <summary>
        /// These nullable options can be left unset, which keeps "not chosen" distinct from an
        /// enum's default value. Rotation, flip and background colour always carry a value.
        /// </summary>
        public RasterExportDataFormat? RasterExportDataFormat { get; set; }

        public RasterExportDataCompression? RasterExportDataCompression { get; set; }

        public RasterExportColorReduction? RasterExportColorReduction { get; set; }

        public RasterExportColorFormat? RasterExportColorFormat { get; set; }

        public RasterExportOperation? RasterExportOperation { get; set; }

        public RasterExportRotation RasterExportRotation { get; set; }

        public RasterExportFlip RasterExportFlip { get; set; }

        /// <summary>
        /// Colours are held as 32-bit unsigned integers.
        /// </summary>
        public uint RasterExportBackgroundColor { get; set; }

        public uint? RasterExportTransparencyColor { get; set; }

        public bool? RasterExportUseTransparencyColor { get; set; }

        public int? RasterExportQuality { get; set; }
    }
}
