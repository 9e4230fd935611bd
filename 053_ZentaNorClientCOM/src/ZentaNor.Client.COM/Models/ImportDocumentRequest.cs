/*
 * Mutable request describing one document to import: the local file, target cabinet and container,
 * name, an optional existing document and version, and flags for a new version, official status,
 * checkout and recents. COM clients can create it by ProgId and set its properties through
 * IImportDocumentRequest.
 */
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IImportDocumentRequest))]
    [Guid("EE9B7438-9DF4-4C6D-97C0-8F0881D35BC3")]
    [ComVisible(true)]
    [ProgId("ZentaNor.ImportDocumentRequest")]
    public class ImportDocumentRequest : IImportDocumentRequest
    {
        public ImportDocumentRequest()
        {
            // AddToRecents is the only flag that starts true, while CreateNewVersion, MakeOfficial
            // and Checkout keep the bool default of false.
            AddToRecents = true;
        }
         
        public string LocalDocumentPath { get; set; }
        public string CabinetId { get; set; }
        public string ContainerId { get; set; }
        public string DocumentName { get; set; }
        public string DocumentId { get; set; }
        /// <summary>
        /// This is typed as object, so COM marshals it as a VARIANT and it can hold any value,
        /// including null.
        /// </summary>
        public object DocumentVersion { get; set; }
        public bool CreateNewVersion { get; set; }
        public bool MakeOfficial { get; set; }
        public IProfileAttributesCollection ProfileAttributes { get; set; }
        public bool Checkout { get; set; }
        public bool AddToRecents { get; set; }

        public override string ToString()
        {
            return $"LocalDocumentPath: {LocalDocumentPath}, CabinetId: {CabinetId}, ConainerId: {ContainerId}, DocumentName : {DocumentName}, DocumentId: {DocumentId} DocumentVersion: {DocumentVersion} CreateNewVersion: {CreateNewVersion}, MakeOfficial: {MakeOfficial}, ProfileAttributes: {ProfileAttributes}, Checkout: {Checkout}, AddToRecents: {AddToRecents}";
        }
    }
}
