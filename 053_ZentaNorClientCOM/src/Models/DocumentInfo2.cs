/*
 * Extended document metadata with the same fields as DocumentInfo plus CabinetName. It implements
 * both IDocumentInfo2 and IDocumentInfo, so one instance can be handed to code expecting either
 * interface, while COM's default interface is IDocumentInfo2.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentInfo2))]
    [Guid("5656C3FB-943F-4FAB-8D46-A4CF65DF802F")]
    [ComVisible(true)]
    [ProgId("ZentaNor.NdDocumentInfo2")]
    public class DocumentInfo2 : IDocumentInfo2, IDocumentInfo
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
        /// This is the only member beyond the IDocumentInfo set, and the summary places it right
        /// after Cabinet.
        /// </summary>
        public string CabinetName { get; set; }

        /// <summary>
        /// The summary is built from concatenated interpolated pieces, and the trailing comma or
        /// space inside each piece is what separates the fields in the output.
        /// </summary>
        public override string ToString()
        {
            return $"Identifier: {Identifier}, Cabinet: {Cabinet}, Cabinet Name: {CabinetName}, " +
                   $"Version: {Version}, " +
                   $"FileName : {FileName}, " +
                   $"LastModified: {LastModified} " +
                   $"CreatedBy: {CreatedBy}, " +
                   $"ProfileAttributes: {ProfileAttributes}, " +
                   $"IsOfficialVersion: {IsOfficialVersion}";
        }
    }
}
