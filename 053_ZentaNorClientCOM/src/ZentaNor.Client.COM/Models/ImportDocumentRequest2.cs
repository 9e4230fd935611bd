/*
 * Mutable request describing one document to import. It names the local file, the target cabinet
 * and container, the name or existing id and version, and the profile attributes. It also holds
 * switches for new versions, official marking, checkout, recents and sub-versions.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("A178EC28-0C97-4B8C-8E6A-C301ACC2A1D0")]
    [ProgId("ZentaNor.ImportDocumentRequest2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IImportDocumentRequest2))]
    [ComVisible(true)]
    [Serializable]
    public class ImportDocumentRequest2 : IImportDocumentRequest2
    {
        public ImportDocumentRequest2()
        {
            // AddToRecents is the only switch that starts true; CreateNewVersion, MakeOfficial,
            // Checkout and CreateSubVersion start at the bool default of false.
            AddToRecents = true;
        }

        public string LocalDocumentPath { get; set; }

        public string CabinetId { get; set; }

        public string ContainerId { get; set; }

        public string DocumentName { get; set; }

        public string DocumentId { get; set; }

        /// <summary>
        /// Typed as object, so a COM caller may pass any VARIANT value. ToString prints whatever
        /// that value's own ToString returns, and null prints as empty text.
        /// </summary>
        public object DocumentVersion { get; set; }

        public bool CreateNewVersion { get; set; }

        public bool MakeOfficial { get; set; }

        public IProfileAttributesCollection ProfileAttributes { get; set; }

        public bool Checkout { get; set; }

        public bool AddToRecents { get; set; }

        public bool CreateSubVersion { get; set; }

        public override string ToString()
        {
            // Builds one line from every property. Some pairs are split by a space rather than a
            // comma, for example "DocumentId: x DocumentVersion: 2".
            return $"LocalDocumentPath: {LocalDocumentPath}, " +
                    $"CabinetId: {CabinetId}, " +
                    $"ConainerId: {ContainerId}, " +
                    $"DocumentName : {DocumentName}, " +
                    $"DocumentId: {DocumentId} " +
                $"DocumentVersion: {DocumentVersion} " +
                $"CreateNewVersion:" +
                $" {CreateNewVersion}, " +
                    $"MakeOfficial: {MakeOfficial}, " +
                    $"ProfileAttributes: {ProfileAttributes}, " +
                    $"Checkout: {Checkout}, AddToRecents: " +
                    $"{AddToRecents}, " +
                    $"CreateSubVersion: {CreateSubVersion}";
        }
    }
}
