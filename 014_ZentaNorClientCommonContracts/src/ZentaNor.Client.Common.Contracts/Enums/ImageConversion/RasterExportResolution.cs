namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportResolution
    {
        RasterUseScreenResolution,
        RasterUsePrinterResolution,
        RasterUseSourceResolution,
        RasterUseCustomResolution
    }
}
