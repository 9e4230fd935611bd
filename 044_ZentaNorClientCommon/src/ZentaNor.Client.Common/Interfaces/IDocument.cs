using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    /// <summary>
    /// Represents document template.
    /// </summary>
    public interface IDocument
    {
        /// <summary>
        /// Gets value indicating whether document is not saved yet.
        /// </summary>
        bool IsNew { get; }

        /// <summary>
        /// Gets value indicating whether current document is readonly.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets or sets value representing that current document has had unsaved changes.
        /// </summary>
        bool HasChanges { get; set; }

        /// <summary>
        /// Gets value representing current document file name.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Gets value indicating whether document has ContentProtection
        /// </summary>
        bool HasContentProtection { get; }

        /// <summary>
        /// Saves current document.
        /// </summary>
        void Save();

        /// <summary>
        /// Saves current document in specified filename and extension.
        /// </summary>
        /// <param name="fileName">Document full file name.</param>
        /// <param name="fileFormat">Document file format.</param>
        void SaveAs(string fileName, DocumentTypeFilterItem fileFormat);

        /// <summary>
        /// Activates current document.
        /// </summary>
        void Activate();

        /// <summary>
        /// Applies the given stamp to the document. Whether this sets HasChanges or needs a later
        /// Save is left to the implementation, and callers may also set HasChanges directly.
        /// </summary>
        void SetStamp(StampInfo stampInfo);

        /// <summary>
        /// Closes current document.
        /// </summary>
        void Close();
    }
}
