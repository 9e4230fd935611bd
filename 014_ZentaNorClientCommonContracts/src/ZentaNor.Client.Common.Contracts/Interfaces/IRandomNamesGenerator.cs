/*
 * Produces random folder names and random integers within bounds given by the caller.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IRandomNamesGenerator
    {
        string GetRandomFolderName();

        int GetRandomNumber(int minValue, int maxValue);
    }
}
