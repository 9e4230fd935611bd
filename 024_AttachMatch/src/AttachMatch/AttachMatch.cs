using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZentaNor.EmailManagement.AttachMatch.Interfaces;


namespace ZentaNor.EmailManagement.AttachMatch
{
    /// <summary>
    /// Marked Serializable so instances can be copied by value.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("AE357EC7-8EA0-442F-9A3A-F1C1E1CA9938")]
    [ClassInterface(ClassInterfaceType.None)]    
    [ComDefaultInterface(typeof(IAttachMatch))]
    public class AttachMatch : IAttachMatch
    {
        public List<IAttachment> Attachments { get; set; }

        public List<IDocument> Documents { get; set; }

        public int Source { get; set; } //MatchSource enum C# / Long data type VB

        public bool IsValid { get; set; }

        public bool IsChecked { get; set; }
    }
}
