/*
 * Hands out temporary files; one overload takes the full path of a file whose content it is given.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.TempFile
{
    public interface ITempFileProvider
    {
        ITempFile GetTempFile();

        ITempFile GetTempFileWithContent(string contentFileFullPath);
    }
}
