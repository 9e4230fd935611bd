/*
 * Entry helpers: mapping numeric error codes, reading file properties with an optional checksum,
 * replacing prohibited name characters, and a disposable guard on a document's content.
 */
using System;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.DAL.Models;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface IFileSystemEntryEntityHelper
    {
        ErrorCode GetErrorCode(int errorCode);

        FileProperties GetFileProperties(string path, bool calculateChecksum);

        string ReplaceProhibitedCharacters(string name);

        IDisposable PreventDocumentFromChangingContent(string documentPath);
    }
}
