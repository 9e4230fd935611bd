/*
 * Returns a generated folder name string from a single parameterless method.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IRandomNamesGenerator
    {
        string GetRandomFolderName();
    }
}
