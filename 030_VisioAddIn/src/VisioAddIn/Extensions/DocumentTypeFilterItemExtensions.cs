using System;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.VisioAddIn.Extensions
{
    /// <summary>
    /// What a save format of the Visio add-in means for the export: images are exported from the active page, and the raster
    /// images among them take the raster export settings (the raster export dialog).
    /// </summary>
    public static class DocumentTypeFilterItemExtensions
    {
        private static readonly string[] RasterExportExtensions = { "png", "jpg", "gif", "bmp", "tif" };

        private static readonly string[] PageExportExtensions = RasterExportExtensions.Concat(new[] { "svg", "emf", "wmf" }).ToArray();

        /// <summary>Whether the format is an image that Visio exports from the active page (Page.Export).</summary>
        public static bool IsPageExportExtension(this DocumentTypeFilterItem fileFormat)
            => HasExtension(fileFormat, PageExportExtensions);

        /// <summary>Whether the format is a raster image, whose export the raster export settings control.</summary>
        public static bool HasAdditionalExportSetting(this DocumentTypeFilterItem fileFormat)
            => HasExtension(fileFormat, RasterExportExtensions);

        private static bool HasExtension(DocumentTypeFilterItem fileFormat, string[] extensions)
            => fileFormat?.Extension != null
               && extensions.Contains(fileFormat.Extension.TrimStart('.'), StringComparer.OrdinalIgnoreCase);
    }
}
