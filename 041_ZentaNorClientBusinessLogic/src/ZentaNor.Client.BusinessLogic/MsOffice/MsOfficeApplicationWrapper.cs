/*
 * Declares a contract for driving one Office application. An implementation creates the
 * application, opens or activates a document by file name, then closes and releases it.
 */
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;

namespace ZentaNor.Client.BusinessLogic.MsOffice
{
    public interface IMsOfficeApplicationOperationsWrapper
    {
        MsOfficeApplication MsOfficeApplication { get; }
        List<string> ExtensionsForHandling { get; }
        /// <summary>
        /// The other four methods each take an MsOfficeApplicationInfo, which is the type this
        /// method returns.
        /// </summary>
        MsOfficeApplicationInfo CreateMsApplication();
        /// <summary>
        /// shouldOpenReadOnly chooses between read-only and editable opening of fileName.
        /// </summary>
        bool OpenDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, bool shouldOpenReadOnly, string fileName);
        bool ActivateDocument(MsOfficeApplicationInfo msOfficeApplicationInfo, string fileName);
        void CloseMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo);
        void ReleaseMsApplication(MsOfficeApplicationInfo msOfficeApplicationInfo);
    }
}
