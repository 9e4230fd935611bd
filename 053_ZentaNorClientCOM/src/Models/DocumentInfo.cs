/*
 * Settable snapshot of a stored document's metadata (identifier, cabinet, version, file name,
 * modification time, author, profile attributes and official-version flag), published to COM
 * through IDocumentInfo only, with a one-line text summary.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentInfo))]
    [Guid("8CDE4F54-D57C-438F-AC97-091334A127BC")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DocumentInfo")]
    public class DocumentInfo : IDocumentInfo
    {
        public string Identifier { get; set; }
        public string Cabinet { get; set; }
        public int Version { get; set; }
        public string FileName { get; set; }
        public DateTime LastModified { get; set; }
        public string CreatedBy { get; set; }
        public IProfileAttributesCollection ProfileAttributes { get; set; }
        public bool IsOfficialVersion { get; set; }

        /// <summary>
        /// ProfileAttributes is rendered by its own ToString, and LastModified by the current
        /// culture's date format; a null reference prints as empty text.
        /// </summary>
        public override string ToString()
        {
            return $"Identifier: {Identifier}, Cabinet: {Cabinet}, Version: {Version}, FileName : {FileName}, LastModified: {LastModified} CreatedBy: {CreatedBy}, ProfileAttributes: {ProfileAttributes}, IsOfficialVersion: {IsOfficialVersion}";
        }
    }
}
