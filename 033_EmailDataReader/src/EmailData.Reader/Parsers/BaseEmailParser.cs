/*
 * Gives parsers shared conversation-index constants and a helper that runs one attribute read and
 * rethrows any exception as EmailAttributesParsingException, naming the attribute and keeping the
 * original as the inner exception.
 */
using System;
using ZentaNor.EmailData.Contracts.Exceptions;

namespace ZentaNor.EmailData.Parsers
{
    public class BaseEmailParser
    {
        protected const int ConversationIndexMinLength = 22; //According to https://msdn.microsoft.com/en-us/library/ee160198.aspx
        /// <summary>
        /// A 16-byte GUID at offset 6 ends at byte 22, so an index of ConversationIndexMinLength
        /// bytes always holds it.
        /// </summary>
        protected const int GuidOffset = 6;
        protected const int GuidLength = 16;

        protected T InvokeFunctionSafe<T>(Func<T> getAttributeAsStringFunc, string attributeName)
        {
            try
            {
                return getAttributeAsStringFunc();
            }
            catch (Exception e)
            {
                throw new EmailAttributesParsingException($"Could not parse an email document: {"an error occurred while parsing the <" + attributeName + "> email attribute"}", e);
            }
        }
    }
}
