/*
 * Contract for opening a file with a given executable path.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IDocumentStarter
    {
        void Start(string fileName, string executablePath);
    }
}
