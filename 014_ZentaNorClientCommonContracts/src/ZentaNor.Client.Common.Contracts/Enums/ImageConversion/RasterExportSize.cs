namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportSize
    {
        RasterFitToScreenSize,
        RasterFitToPrinterSize,
        RasterFitToSourceSize,
        RasterFitToCustomSize,
    }
}
