/*
 * Declares checking a file and parsing it into an EmailInfo.
 */
using ZentaNor.EmailData.Contracts.Models;

namespace ZentaNor.EmailData.Contracts
{
    public interface IEmailParser
    {
        bool CanParseEmail(string filePath);

        EmailInfo ParseEmail(string filePath);
    }
}
