/*
 * Mutable COM-visible record describing one stored document: identity, cabinet, version, file
 * name, modification time, author, profile attributes, official-version state and version label.
 * Its ToString flattens every field into one log line.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9ADE17E9-6CB2-47ED-8668-77AFEFEAB5F1")]
    [ProgId("ZentaNor.DocumentInfo3")]
    [ComDefaultInterface(typeof(IDocumentInfo3))]
    [ComVisible(true)]
    [Serializable]
    public class DocumentInfo3 : IDocumentInfo3
    {
        public string Identifier { get; set; }

        public string Cabinet { get ; set ; }

        public int Version { get; set; }

        public string FileName { get; set; }

        public DateTime LastModified { get; set; }

        public string CreatedBy { get; set; }

        public IProfileAttributesCollection ProfileAttributes { get; set; }

        public bool IsOfficialVersion { get; set; }

        public string CabinetName { get; set; }
        public string VersionLabel { get; set; }

        public override string ToString()
        {
            // Null string fields concatenate as empty text, so a document with only Identifier "A"
            // set starts "Identifier: A, Cabinet: , Cabinet Name: , ...". ProfileAttributes prints
            // whatever its own ToString returns.
            return "Identifier: " + Identifier + ", " +
                "Cabinet: " + Cabinet + ", " +
                "Cabinet Name: " + CabinetName + ", " +
                $"Version: {Version}, " +
                "FileName : " + FileName + ", " +
                $"LastModified: {LastModified} " +
                "CreatedBy: " + CreatedBy + ", " +
                $"ProfileAttributes: {ProfileAttributes}, " +
                $"IsOfficialVersion: {IsOfficialVersion}" +
                "VersionLabel: " + VersionLabel;
        }
    }
}
