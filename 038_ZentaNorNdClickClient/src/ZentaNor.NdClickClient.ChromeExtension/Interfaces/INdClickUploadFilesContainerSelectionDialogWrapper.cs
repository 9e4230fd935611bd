/*
 * Contract for an upload container selection dialog that takes file paths, an optional parent
 * window and a delete-after-upload flag, and returns string-keyed OperationResult<DocumentInfo>
 * entries.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using System;
using System.Collections.Generic;

namespace ZentaNor.NdClickClient.ChromeExtension.Interfaces
{
    public interface INdClickUploadFilesContainerSelectionDialogWrapper
    {
        Dictionary<string, OperationResult<DocumentInfo>> ShowUploadFilesContainerSelectionDialog(IEnumerable<string> filePaths, IntPtr? parentWindowHandle, bool deleteFilesAfterUploading);
    }
}
