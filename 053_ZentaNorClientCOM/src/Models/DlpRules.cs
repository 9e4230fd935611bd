/*
 * Eleven boolean flags exposed to COM as IDlpRules. Each flag starts false and has a public
 * setter, so the object is filled property by property.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    /// <summary>
    /// With ClassInterfaceType.None and no ComDefaultInterface, COM uses the first implemented
    /// interface, IDlpRules, as the default.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("678B78C8-935E-4CD3-BA41-84308F02AAC0")]
    [ProgId("ZentaNor.DlpRules")]
    public class DlpRules : IDlpRules
    {
        public bool AttachDocument { get; set; }
        public bool CollabSpaces { get; set; }
        public bool CopyDocument { get; set; }
        public bool DeliverSecureLink { get; set; }
        public bool DownloadDocument { get; set; }
        public bool Echoing { get; set; }
        public bool ModifyAvvess { get; set; }
        public bool MoveDocument { get; set; }
        public bool NdSync { get; set; }
        public bool OfficeOnline { get; set; }
        public bool PrintDocument { get; set; }
    }
}
