/*
 * Adds to the import COM interface a C# event named after the callback method of
 * IDocumentsImportEvents.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.Remoting.Messaging;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDocumentsImportImpl : IDocumentsImport
    {
        event DocumentsImportSessionInitializationResultEventHandler DocumentsImportSessionInitializationResultEvent;
    }
}
