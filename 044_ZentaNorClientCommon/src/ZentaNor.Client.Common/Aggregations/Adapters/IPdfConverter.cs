/*
 * Takes a target file name and a source file; the void return gives callers no status.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IPdfConverter
    {
        void TryConvertToPdf(string fileName, string sourceFile);
    }
}
