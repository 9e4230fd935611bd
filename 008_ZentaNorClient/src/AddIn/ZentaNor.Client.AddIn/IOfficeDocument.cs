/*
 * Describes an Office document as the add-in's save, attachment and stamp code uses it.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// A document open in an Office application (a Word document, a workbook, a drawing, a presentation).
    /// </summary>
    public interface IOfficeDocument : IDocument
    {
        event EventHandler<NDPageSettingsConflictEventArgs> PageSettingsConflict;

        bool IsOpenedInProtectedView { get; }

        bool IsConvertedFromFormat97 { get; }

        CompareDocumentsData CompareDocumentsData { get; }

        void SetTitle(string name, string identifier, string versionLabel);

        void SetTitle(string title);

        void DeleteFromMru();

        bool HasStampLocationConflict(StampLocation stampPositionInSettings, out StampLocation currentPosition, out bool hasInvalidStampPosition);

        /// <summary>
        /// Answers whether the application's own save-as dialog was shown; ShowSaveDialog turns
        /// false into a cancel.
        /// </summary>
        bool OpenStandardSaveDialog();

        void SaveDocumentWithoutReopening(string fileName, DocumentTypeFilterItem fileFormat);

        bool IsInVisibleMode();

        /// <summary>
        /// Answers whether the copy succeeded; the attachment command sends nothing on false.
        /// </summary>
        bool Copy(string filePath);

        bool IsEmbedded();
    }
}
