/*
 * Data access for locally cached document records. Records are looked up by identifier or envelope
 * ID together with a version, and official versions can be read one at a time or in bulk. Records
 * can also be saved and deleted.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface ILocalCachedDocumentsAdapter
{
    List<LocalCachedDocumentInfo> GetDocumentsInfo();
    LocalCachedDocumentInfo GetDocumentInfo(string identifier, int version);
    LocalCachedDocumentInfo GetDocumentInfoByEnvelopeId(string envelopeId, int version);
    LocalCachedDocumentInfo GetOfficialDocumentVersionInfo(string envelopeId);
    /// <summary>
    /// The bulk form of the official-version lookup, which returns a dictionary keyed by string.
    /// </summary>
    IDictionary<string, LocalCachedDocumentInfo> GetOfficialDocumentVersionsInfo(IEnumerable<string> envelopeIds);
    void SaveCachedDocument(string fileName, LocalCachedDocumentInfo localCachedDocumentInfo);
    void DeleteCachedDocument(string userId, string documentId, string documentIdentifier, int version);
}
