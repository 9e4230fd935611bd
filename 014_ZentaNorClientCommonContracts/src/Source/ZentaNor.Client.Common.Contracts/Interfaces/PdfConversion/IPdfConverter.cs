/*
 * Declares a PDF conversion contract whose call defaults to PDF/A output without preserving
 * markup.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion
{
    public interface IPdfConverter
    {
        void TryConvertToPdf(string fileName, string sourceFile, bool isPdfA = true, bool preserveMarkup = false);
    }
}
