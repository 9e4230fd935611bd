/*
 * Defines the shared contract for documents the add-in handles, leaving saving, closing,
 * activation, stamping and reopening after export to each document kind.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using System;

namespace ZentaNor.Client.AddIn
{
    public abstract class BaseDocument : IDocument
    {
        public abstract bool IsNew { get; }
        public abstract bool IsReadOnly { get; protected set; }
        public abstract bool HasChanges { get; set; }
        public abstract string FileName { get; protected set; }
        public abstract bool HasContentProtection { get; }

        /// <summary>
        /// Defaults to false unless a subclass overrides it.
        /// </summary>
        public virtual bool IsEncrypted
        {
            get { return false; }
        }

        public abstract void Save();

        /// <summary>
        /// Saves a copy through SaveAs with no file format and no bookmark type, so the subclass's
        /// SaveAs decides how those nulls are handled.
        /// </summary>
        public virtual void SaveCopyAs(string fileName)
        {
            SaveAs(fileName, null, null);
        }

        public abstract void SaveAs(string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType);

        /// <summary>
        /// True only when the paths differ ignoring case, so saving "C:\A.docx" as "c:\a.DOCX"
        /// counts as the same file.
        /// </summary>
        public virtual bool CheckIfShouldBeClosedAfterSaveAs(string oldFileName, string newFileName)
        {
            return !oldFileName.Equals(newFileName, StringComparison.OrdinalIgnoreCase);
        }

        public abstract void Activate();
        public abstract void SetStamp(StampInfo stampInfo);
        public abstract void Close();

        public abstract void ReopenDocumentIfExported(string fileName, DocumentTypeFilterItem fileFormat);
    }
}
