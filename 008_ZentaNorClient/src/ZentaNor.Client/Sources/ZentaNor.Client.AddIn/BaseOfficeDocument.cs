/*
 * Base for documents backed by an Office COM object. It adds a check for whether the document is
 * embedded and a way to open an exported file, and both log their failures and do not rethrow
 * them.
 */
using Microsoft.VisualStudio.OLE.Interop;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.AddIn
{
    public abstract class BaseOfficeDocument : BaseDocument
    {
        private readonly object document;
        protected IExceptionLogger ExceptionLogger;
        protected readonly IProcessesHelper processesHelper;

        public BaseOfficeDocument(object document, IExceptionLogger exceptionLogger, IProcessesHelper processesHelper)
        {
            ExceptionLogger = exceptionLogger;
            this.processesHelper = processesHelper;
            this.document = document;
        }

        /// <summary>
        /// A document counts as embedded when it implements IOleObject and reports a client site; a
        /// missing interface or any exception gives false.
        /// </summary>
        public bool IsEmbedded()
        {
            try
            {
                var oleObject = document as IOleObject;
                IOleClientSite oleClientSite = null;
                oleObject?.GetClientSite(out oleClientSite);

                return oleClientSite != null;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Log(ex, true);
            }
            return false;
        }

        protected void OpenExportedDocumentSafe(string fileName)
        {
            try
            {
                // Hands the exported file to the process helper; failures are logged and not
                // rethrown.
                processesHelper.StartProcess(fileName);
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Log(ex, true);
            }
        }
    }
}
