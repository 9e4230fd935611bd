using ZentaNor.Client.COM.Helpers;
using System.Runtime.Remoting.Messaging;
using static ZentaNor.Client.COM.Helpers.EventRaisingHelpers;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDocumentsImportImpl : IDocumentsImport
    {
        event DocumentsImportSessionInitializationResultEventHandler DocumentsImportSessionInitializationResultEvent;
    }
}
