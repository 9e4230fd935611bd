/*
 * Picks the first injected parser whose CanParseEmail accepts a file path and returns the
 * EmailInfo it builds, or null when no parser accepts it. ReadEmailDataSafe sends any exception to
 * a callback instead of throwing.
 */
using ZentaNor.EmailData.Contracts;
using ZentaNor.EmailData.Contracts.Models;
using System;
using System.Linq;

namespace ZentaNor.EmailData
{
    public class EmailDataReader : IEmailDataReader
    {
        private IEmailParser[] parsers;

        public EmailDataReader(params IEmailParser[] parsers)
        {
            this.parsers = parsers;

        }

        public EmailInfo ReadEmailData(string filePath)
        {
            // Constructor order settles overlaps: if two parsers accept a path, only the earlier
            // one is used.
            return parsers.FirstOrDefault(i => i.CanParseEmail(filePath))?.ParseEmail(filePath);
        }

        public bool IsEmail(string filePath)
        {
            return parsers.Any( i => i.CanParseEmail( filePath ) );
        }

        public EmailInfo ReadEmailDataSafe(string filePath, Action<Exception> onError)
        {
            try
            {
                return ReadEmailData(filePath);
            }
            catch (Exception e)
            {
                onError(e);
                // A null result here looks the same as the result for a path no parser accepts.
                return null;
            }
        }
    }
}
