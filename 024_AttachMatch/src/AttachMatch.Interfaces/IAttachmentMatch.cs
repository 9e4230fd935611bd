/*
 * Defines the COM-visible, late-bound (IDispatch) contracts for attachment-to-document match
 * results, so script or VB callers can read them by dispatch ID. A provider returns one
 * IAttachMatchData per email. That object holds a list of IAttachMatch entries, and each entry
 * groups attachments (by index and size) with documents (by ID and location). Enum-valued fields
 * are passed as plain integers so they cross COM without an enum type.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZentaNor.EmailManagement.AttachMatch.Enums;
using ZentaNor.EmailManagement.AttachMatch.SplunkModels;

namespace ZentaNor.EmailManagement.AttachMatch.Interfaces
{
    /// <summary>
    /// Stable GUIDs and DispIds are what COM callers bind to, so changing either breaks clients
    /// already built against them.
    /// </summary>
    [ComVisible(true)]
    [Guid("7EE257E8-1708-47C4-AF4D-8DA03F7D1833")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAttachMatch
    {
        [DispId(1)]
        List<IAttachment> Attachments { get; set; }

        [DispId(2)]
        List<IDocument> Documents { get; set; }

        /// <summary>
        /// Expected values are MatchSource's 1, 2 or 3. A value of 0 names no member.
        /// </summary>
        [DispId(3)]
        int Source { get; set; }  //MatchSource enum C# / Long data type VB

        [DispId(4)]
        bool IsValid { get; set; }

        /// <summary>
        /// IsChecked is a plain bool here, so it cannot be left unset. AttachMatchInfo.IsChecked is
        /// nullable.
        /// </summary>
        [DispId(5)]
        bool IsChecked { get; set; }
    }

    [ComVisible(true)]
    [Guid("3880E48D-D2F6-4567-BF21-AE394F94251F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAttachMatchData
    {
        [DispId(1)]
        string EmailId { get; set; }

        [DispId(2)]
        List<IAttachMatch> Matches { get; set; }

        /// <summary>
        /// Both flags are stored independently, so a result can report valid and invalid matches at
        /// once.
        /// </summary>
        [DispId(3)]
        bool IsAnyMatchValid { get; set; }

        [DispId(4)]
        bool IsAnyMatchInvalid { get; set; }

        [DispId(5)]
        string RestApiSearchId { get; set; }

        [DispId(6)]
        int AttachmentsCount { get; set; }

        /// <summary>
        /// An unset value stays 0, which reads as ResultCode.Unknown.
        /// </summary>
        [DispId(7)]
        int ResultCode { get; set; } //ResultCode enum C# / Integer data type VB
    }

    [ComVisible(true)]
    [Guid("5807B0E9-C972-458A-8608-BB00D380BF06")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAttachMatchDataProvider
    {
        /// <summary>
        /// The single entry point a COM caller uses to get the match data.
        /// </summary>
        [DispId(1)]
        IAttachMatchData GetAttachMatchData();
    }

    [ComVisible(true)]
    [Guid("1D369EB9-934F-4A36-BB29-38154633996C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAttachment
    {
        //Attachment index
        //Ex - Suppose an email has 3 attachments:
        //A.pdf(index = 0), B.pdf (index = 1), C.pdf (index = 2)
        [DispId(1)]
        int AttachmentIndex { get; set; }

        [DispId(2)]
        int AttachmentSize { get; set; }
    }

    [ComVisible(true)]
    [Guid("441F872D-8BFC-469F-A295-76690BFD81A0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocument
    {
        [DispId(1)]
        string DocumentId { get; set; }

        [DispId(2)]
        string LocationId { get; set; }
    }
}
