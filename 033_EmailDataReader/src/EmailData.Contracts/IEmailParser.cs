using ZentaNor.EmailData.Contracts.Models;

namespace ZentaNor.EmailData.Contracts
{
    public interface IEmailParser
    {
        bool CanParsEmail(string filePath);

        EmailInfo ParseEmail(string filePath);
    }
}
