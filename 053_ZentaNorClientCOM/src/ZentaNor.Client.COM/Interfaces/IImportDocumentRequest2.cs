using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a request to import a document.
    /// </summary>
    [Guid("A001D7E9-56EA-41D4-B66E-7011DE6A15AC")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImportDocumentRequest2
    {
        /// <summary>
        /// Gets or sets the path of the local document, optional.
        /// </summary>
        /// <value>
        /// The path of the local document.
        /// </value>
        [DispId(1)]
        string LocalDocumentPath { get; set; }

        /// <summary>
        /// Gets or sets the cabinet identifier.
        /// </summary>
        /// <value>
        /// The cabinet identifier.
        /// </value>
        [DispId(2)]
        string CabinetId { get; set; }

        /// <summary>
        /// Gets or sets the container identifier.
        /// </summary>
        /// <value>
        /// The container identifier.
        /// </value>
        [DispId(3)]
        string ContainerId { get; set; }

        /// <summary>
        /// Gets or sets the name of the document, optional.
        /// </summary>
        /// <value>
        /// The name of the document.
        /// </value>
        [DispId(4)]
        string DocumentName { get; set; }

        /// <summary>
        /// Gets or sets the document identifier, optional. This allows you to use the same document id for multiple imports, useful when orchestrating a relating conversion.
        /// </summary>
        /// <value>
        /// The document identifier.
        /// </value>
        [DispId(5)]
        string DocumentId { get; set; }


        /// <summary>
        /// Gets or sets the document version.
        /// </summary>
        /// <value>
        /// The document version.
        /// </value>
        [DispId(6)]
        object DocumentVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [create new version].
        /// </summary>
        /// <value>
        /// <c>true</c> if [create new version]; otherwise, <c>false</c>.
        /// </value>
        [DispId(7)]
        bool CreateNewVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [make official].
        /// </summary>
        /// <value>
        /// <c>true</c> if [make official]; otherwise, <c>false</c>.
        /// </value>
        [DispId(8)]
        bool MakeOfficial { get; set; }

        /// <summary>
        /// Gets or sets the profile attributes.
        /// </summary>
        /// <value>
        /// The profile attributes.
        /// </value>
        [DispId(9)]
        IProfileAttributesCollection ProfileAttributes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [checkout].
        /// </summary>
        /// <value>
        /// <c>true</c> if [checkout].
        /// </value>
        [DispId(10)]
        bool Checkout { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether add document to recently opened and saved.
        /// </summary>
        /// <value>
        /// <c>true</c> if [checkout] must be added to recents.
        /// </value>
        [DispId(11)]
        bool AddToRecents { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether [CreateSubVersion].
        /// </summary>
        /// <value>
        /// <c>true</c> if [CreateSubVersion].
        /// </value>
        [DispId(12)]
        bool CreateSubVersion { get; set; }
    }
}
