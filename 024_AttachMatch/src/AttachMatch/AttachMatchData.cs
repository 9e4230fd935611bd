/*
 * Concrete COM class behind IAttachMatchData, exposed only through that interface. Every field
 * starts at its default: Matches null, both flags false, and ResultCode 0, which is Unknown, until
 * a producer fills it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZentaNor.EmailManagement.AttachMatch.Interfaces;

namespace ZentaNor.EmailManagement.AttachMatch
{
    [Serializable]
    [ComVisible(true)]
    [Guid("3FEED36A-D452-4E75-87F8-F1D658937F0C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAttachMatchData))]
    public class AttachMatchData : IAttachMatchData
    {
        public string EmailId { get; set; }

        public List<IAttachMatch> Matches { get; set; }

        public bool IsAnyMatchValid { get; set; }

        public bool IsAnyMatchInvalid { get; set; }

        public string RestApiSearchId { get; set; }

        public int AttachmentsCount { get; set; }

        public int ResultCode { get; set; } //ResultCode enum C# / Integer data type VB
    }
}
