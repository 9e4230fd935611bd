/*
 * Open-document contract: state flags, save variants, activation, stamping and closing.
 * IDocumentSaveProcessesManager takes an IDocument and mirrors its Save, SaveAs and SaveCopyAs
 * parameters.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDocument
    {
        bool IsNew { get; }
        bool IsReadOnly { get; }
        bool HasChanges { get; set; }
        string FileName { get; }
        bool HasContentProtection { get; }
        bool IsEncrypted { get; }

        void Save();
        /// <summary>
        /// bookmarksType is nullable, so null is an allowed value.
        /// </summary>
        void SaveAs(string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType);
        void SaveCopyAs(string fileName);
        void Activate();
        void SetStamp(StampInfo stampInfo);
        void Close();

        bool CheckIfShouldBeClosedAfterSaveAs(string oldFileName, string newFileName);
        void ReopenDocumentIfExported(string fileName, DocumentTypeFilterItem fileFormat);
    }
}
