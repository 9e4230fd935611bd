/*
 * Late-bound COM contract for the descriptive fields of an attachment to be saved. All five are
 * read-write strings with fixed dispatch IDs 1 through 5, so script clients can set them by name.
 */
using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("ED435254-345D-4AA1-AA3C-3019361E2506")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISaveAttachmentInfo
    {
        [DispId(1)]
        string DocumentId { get; set; }
        [DispId(2)]
        string Name { get; set; }
        [DispId(3)]
        string Description { get; set; }
        [DispId(4)]
        string AttachmentType { get; set; }
        [DispId(5)]
        string Extension { get; set; }
    }
}
