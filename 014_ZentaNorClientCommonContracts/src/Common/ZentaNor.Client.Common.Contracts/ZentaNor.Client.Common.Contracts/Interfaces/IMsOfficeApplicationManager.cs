/*
 * Maps a document extension to an Office application info object. That object is then passed back
 * to open, activate, close or release the application. Open and activate report success as a bool.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IMsOfficeApplicationManager
{
    MsOfficeApplicationInfo GetMsOfficeApplicationForDocument(string documentExtension);
    bool OpenDocumentInMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo, bool shouldOpenReadOnly,
        string filePath);
    bool ActivateDocumentInMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo, string filePath);
    void CloseMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo);
    void ReleaseMsApplication(MsOfficeApplicationInfo msOfficeApplicationInfo);
}
