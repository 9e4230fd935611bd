/*
 * Starts a file with a given executable path.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDocumentStarter
    {
        void Start(string fileName, string executablePath);
    }
}
