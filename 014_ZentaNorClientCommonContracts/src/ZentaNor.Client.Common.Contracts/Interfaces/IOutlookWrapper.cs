/*
 * Wraps Outlook interop: starting the application, creating a mail item with a caller-supplied
 * list of objects to dispose, and getting the editor object for an inspector.
 */
using System.Collections.Generic;

using Microsoft.Office.Interop.Outlook;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IOutlookWrapper
    {
        Application StartOutlookApplication();

        MailItem CreateMailItem(Application outlookApplication, List<object> objectsToDispose);

        object GetEditorForMail(Inspector inspector);
    }
}
