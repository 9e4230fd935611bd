/*
 * Clears one bit in a flag value on an Outlook user property, using late-bound property access.
 */
using System.Reflection;
using ZentaNor.Client.Common.Contracts.Interfaces;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ZentaNor.Client.Common.Helpers
{
    public class EmailPropertiesHelper : IEmailPropertiesHelper
    {
        public void MakeUserPropertyNonPrintable(Outlook.UserProperty userProperty)
        {
            // Sets the PR_ATTR_HIDDEN property, making a property non-printable
            const string PR_ATTR_HIDDEN = "[DispID=107]";

            var type = userProperty.GetType();

            // The value is read by dispatch-ID name through InvokeMember, because no typed member
            // is used. The result is converted through its string form into a long.
            long flags = long.Parse(type.InvokeMember(PR_ATTR_HIDDEN,
                    BindingFlags.GetProperty,
                    null,
                    userProperty,
                    null)
                .ToString());

            // Only the bit with value 4 is cleared and the other bits are kept. For example, 7
            // becomes 3, and 3 stays 3.
            flags &= ~4; // remove 3rd rightmost bit
            type.InvokeMember(PR_ATTR_HIDDEN,
                BindingFlags.SetProperty,
                null,
                userProperty,
                new object[] {flags});
        }
    }
}
