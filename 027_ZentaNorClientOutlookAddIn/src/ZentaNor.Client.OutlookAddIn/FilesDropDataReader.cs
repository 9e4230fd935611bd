/*
 * Pulls the names and bytes of files dragged out of Outlook from a WPF data object. GetFileNames
 * reads the descriptor block as a 4-byte count followed by fixed-size records, each holding a
 * nul-padded UTF-16 name. GetSingleFileContent first asks the COM side of the data object for the
 * file at an index, then falls back to the managed FileContents data, which serves only the first
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// Reads the files of a drop from Outlook (an attachment dragged out of an e-mail): their names from the
    /// "FileGroupDescriptorW" format, their contents from "FileContents" (written for
    /// OutlookAttachmentDocument, which reads the first dropped file).
    /// </summary>
    public static class FilesDropDataReader
    {
        private const string FileGroupDescriptorFormat = "FileGroupDescriptorW";
        private const string FileContentsFormat = "FileContents";
        /// <summary>
        /// Each record is FileDescriptorSize bytes; its name starts FileNameOffset bytes in and
        /// spans FileNameLength UTF-16 characters, which is twice that many bytes.
        /// </summary>
        private const int FileDescriptorSize = 592;
        private const int FileNameOffset = 72;
        private const int FileNameLength = 260;

        public static IList<string> GetFileNames(IDataObject dataObject)
        {
            var result = new List<string>();
            if (dataObject == null)
            {
                return result;
            }

            if (dataObject.GetDataPresent(FileGroupDescriptorFormat) && dataObject.GetData(FileGroupDescriptorFormat) is MemoryStream descriptor)
            {
                byte[] bytes = descriptor.ToArray();
                int count = bytes.Length >= 4 ? BitConverter.ToInt32(bytes, 0) : 0;
                for (int i = 0; i < count; i++)
                {
                    // The 4 skips the count: for i = 1 the name starts at 4 + 592 + 72 = 668 and
                    // needs bytes up to 668 + 520 = 1188.
                    int offset = 4 + i * FileDescriptorSize + FileNameOffset;
                    // A record cut short ends the loop, so the list may hold fewer names than the
                    // count claims.
                    if (offset + FileNameLength * 2 > bytes.Length)
                    {
                        break;
                    }

                    string name = Encoding.Unicode.GetString(bytes, offset, FileNameLength * 2);
                    // The name field is padded with nul characters, and everything from the first
                    // one on is dropped; a field with none is kept whole.
                    int end = name.IndexOf('\0');
                    result.Add(end >= 0 ? name.Substring(0, end) : name);
                }
            }

            return result;
        }

        /// <summary>The content of the dropped file at <paramref name="index"/>, or null when the drop holds none.</summary>
        public static MemoryStream GetSingleFileContent(IDataObject dataObject, int index)
        {
            if (dataObject == null)
            {
                return null;
            }

            if (dataObject is ComTypes.IDataObject comDataObject)
            {
                MemoryStream content = ReadComFileContent(comDataObject, index);
                if (content != null)
                {
                    return content;
                }
            }

            // The managed FileContents data carries no index, so it stands only for the first
            // file, and only when the COM read gave nothing.
            if (index == 0 && dataObject.GetDataPresent(FileContentsFormat) && dataObject.GetData(FileContentsFormat) is MemoryStream stream)
            {
                return stream;
            }

            return null;
        }

        private static MemoryStream ReadComFileContent(ComTypes.IDataObject dataObject, int index)
        {
            // lindex picks which dropped file is wanted. A stream or global memory may come back,
            // but only a stream is read, so global memory ends in null and the caller falls back
            // to the managed data.
            var format = new ComTypes.FORMATETC
            {
                cfFormat = (short)DataFormats.GetDataFormat(FileContentsFormat).Id,
                dwAspect = ComTypes.DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                ptd = IntPtr.Zero,
                tymed = ComTypes.TYMED.TYMED_ISTREAM | ComTypes.TYMED.TYMED_HGLOBAL
            };

            try
            {
                dataObject.GetData(ref format, out ComTypes.STGMEDIUM medium);
                try
                {
                    if (medium.tymed == ComTypes.TYMED.TYMED_ISTREAM)
                    {
                        var stream = (ComTypes.IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                        // Flag 1 leaves the name out of the statistics; only the size is used, to
                        // size the buffer.
                        stream.Stat(out ComTypes.STATSTG stat, 1);
                        var buffer = new byte[stat.cbSize];
                        stream.Read(buffer, buffer.Length, IntPtr.Zero);
                        Marshal.ReleaseComObject(stream);
                        return new MemoryStream(buffer);
                    }

                    return null;
                }
                finally
                {
                    // The medium is released on every path, including the return of the copied
                    // bytes.
                    ReleaseStgMedium(ref medium);
                }
            }
            catch (Exception ex) when (ex is COMException || ex is DllNotFoundException || ex is EntryPointNotFoundException || ex is NotImplementedException)
            {
                // Only these COM and interop failures count as no content; any other exception
                // reaches the caller.
                return null;
            }
        }

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref ComTypes.STGMEDIUM pmedium);
    }
}
