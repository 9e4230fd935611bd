namespace ZentaNor.Client.BusinessLogic
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using Microsoft.Office.Interop.Outlook;

    using ZentaNor.Client.Common.Contracts.Interfaces;

    using Exception = System.Exception;

    public partial class EmailsCreator
    {
        // RPC_E_SERVERCALL_RETRYLATER: Outlook still refuses the call (a dialog or another operation holds it) after the retries.
        private const int OutlookIsBusyErrorCode = unchecked((int)0x8001010A);

        private readonly IEmailLinksPlacer emailLinksPlacer;
        private readonly IOutlookWrapper outlookWrapper;

        private Application CreateOutlookApplication(List<object> objectsToDispose)
        {
            try
            {
                var outlookApplication = this.ExecuteComOperation(() => this.outlookWrapper.StartOutlookApplication());
                objectsToDispose.Add(outlookApplication);

                return outlookApplication;
            }
            catch (COMException exception) when (exception.ErrorCode == OutlookIsBusyErrorCode)
            {
                throw new ApplicationIsBusyException(exception);
            }
        }
    }

    /// <summary>
    /// Outlook does not take the call: the e-mail cannot be made now.
    /// </summary>
    public class ApplicationIsBusyException : Exception
    {
        public ApplicationIsBusyException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
