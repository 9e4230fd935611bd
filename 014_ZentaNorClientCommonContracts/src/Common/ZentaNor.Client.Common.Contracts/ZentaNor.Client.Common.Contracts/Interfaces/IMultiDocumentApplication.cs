/*
 * An application that opens documents and finds them by local file name. It exposes its open types
 * as one string and its save types as filter items, with a default save format.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IMultiDocumentApplication
{
    string SupportedFileTypesForOpen { get; }
    IList<DocumentTypeFilterItem> SupportedFileTypesForSave { get; }
    DocumentTypeFilterItem DefaultSaveFormat { get; }

    IDocument Open(string fileName, bool readOnly);

    IDocument GetDocument(string localFileName);
}
