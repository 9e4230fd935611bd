/*
 * Reads an email file by path into EmailInfo or tests a path; one variant takes an exception
 * callback.
 */
using System;
using ZentaNor.EmailData.Contracts.Models;

namespace ZentaNor.EmailData.Contracts
{
    public interface IEmailDataReader
    {
        EmailInfo ReadEmailData(string filePath);

        bool IsEmail(string filePath);

        EmailInfo ReadEmailDataSafe(string filePath, Action<Exception> onError);
    }
}
