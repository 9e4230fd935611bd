/*
 * Declares one operation, which marks an Outlook UserProperty as non-printable.
 */
using Microsoft.Office.Interop.Outlook;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IEmailPropertiesHelper
{
    void MakeUserPropertyNonPrintable(UserProperty userProperty);
}
