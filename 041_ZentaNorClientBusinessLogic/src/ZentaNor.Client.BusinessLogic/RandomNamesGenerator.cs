/*
 * Produces random values: four-character folder names drawn from lowercase letters and digits, and
 * integers within a caller-given range.
 */
namespace ZentaNor.Client.BusinessLogic
{
    using System;
    using System.Linq;

    using ZentaNor.Client.Common.Contracts.Interfaces;

    public class RandomNamesGenerator : IRandomNamesGenerator
    {
        private const string FolderNameCharacters = "abcdefghijklmnopqrstuvwxyz0123456789";

        private const int AttachmentRandomFolderNameLength = 4;

        public string GetRandomFolderName()
        {
            var random = new Random();

            // Random.Next excludes its upper bound, so each character index falls in 0 to 35 and
            // covers all 36 allowed characters.
            var result = new string(Enumerable.Range(0, AttachmentRandomFolderNameLength).Select(x => FolderNameCharacters[random.Next(0, FolderNameCharacters.Length)]).ToArray());

            return result;
        }

        public int GetRandomNumber(int minValue, int maxValue)
        {
            var random = new Random();

            // maxValue is exclusive, and Random throws when minValue exceeds maxValue.
            return random.Next(minValue, maxValue);
        }
    }
}
