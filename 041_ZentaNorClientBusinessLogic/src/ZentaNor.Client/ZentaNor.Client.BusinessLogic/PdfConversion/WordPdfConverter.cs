/*
 * Converts Word documents to PDF through a new Word instance and reports whether a document needs
 * a specific temp file name. ConvertToPdf opens the file read-only and forces TrueType font
 * embedding for PDF/A. When Word's warn-before-markup option is on and the document has revisions,
 * it asks the user before exporting. TryCloseDocument then undoes those changes and closes the
 * document before Word is quit. SpecificTempFileNameRequired opens the file in a separate instance
 * and looks for a FILENAME field in the body, then in headers, then in footers. It returns that
 * field's displayed text, which PdfConverter uses as the temp file name.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion;
using ZentaNor.Client.Common.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Office.Interop.Word;
using ZentaNor.Client.BusinessLogic.Properties;

namespace ZentaNor.Client.BusinessLogic.PdfConversion
{
    public class WordPdfConverter : IMsOfficeApplicationPdfConverter
    {
        private const int RpcDisconnectedRetryLimit = 3;
        private const int RpcDisconnectedRetryInitialDelay = 500;
        /// <summary>
        /// HResult that TryCloseDocument treats as a lost connection to Word while closing: it is
        /// logged and swallowed instead of being rethrown.
        /// </summary>
        private const int RpcDisconnectedErrorCode = -2147417848;

        private static object syncObject = new object();

        private readonly IMarshalWrapper marshalWrapper;
        private readonly IDialogFactory dialogFactory;
        private readonly IExceptionLogger exceptionLogger;

        public WordPdfConverter(
            IMarshalWrapper marshalWrapper,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger)
        {
            this.marshalWrapper = marshalWrapper;
            this.dialogFactory = dialogFactory;
            this.exceptionLogger = exceptionLogger;
        }

        public bool CanProcessExtension(string extension)
        {
            return PdfConversionHelper.IsWordExtension(extension);
        }

        /// <summary>
        /// The outer try/finally quits Word and the inner one closes the document, so the document
        /// is always closed before Word is quit, even when opening or exporting throws.
        /// </summary>
        public void ConvertToPdf(string fileName, string sourceFile, bool isPdfA, bool preserveMarkup)
        {
            Microsoft.Office.Interop.Word.Application word = null;
            Document wordDocument = null;
            try
            {
                // A new Word instance is created rather than looked up, which is why the outer
                // finally quits it unconditionally.
                word = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));

                // Read before any change so that the prompt decision below uses the option's
                // original value.
                bool? originalWarnBeforeSavingPrintingSendingMarkup = word.Options.WarnBeforeSavingPrintingSendingMarkup;

                // Both stay null unless the matching step runs, and TryCloseDocument uses null to
                // mean there is nothing to restore.
                bool? embedTrueTypeFontsState = null;
                MessageBoxResult? trackChangesConfirmationResult = null;
                try
                {
                    wordDocument = word.Documents.Open(
                        FileName: sourceFile,
                        ReadOnly: true);

                    if (isPdfA)
                    {
                        embedTrueTypeFontsState = wordDocument.EmbedTrueTypeFonts;

                        // Trace: null or false makes the condition true, so embedding is switched
                        // on; true gives false, so the document is left alone. The original value
                        // is kept for restoring on close.
                        if (embedTrueTypeFontsState?.Equals(false) ?? true)
                        {
                            wordDocument.EmbedTrueTypeFonts = true;
                        }
                    }

                    // The prompt appears only when the warning option is on and the document has
                    // at least one revision; otherwise the result stays null.
                    if (originalWarnBeforeSavingPrintingSendingMarkup.GetValueOrDefault() && wordDocument.Revisions.Count > 0)
                    {
                        // Example: a fileName of "C:\out\Report.pdf" and a sourceFile of
                        // "C:\tmp\x1.docx" give "Report.docx", the PDF name with the source
                        // extension.
                        var originalFileName = Path.GetFileNameWithoutExtension(fileName) + Path.GetExtension(sourceFile);
                        trackChangesConfirmationResult = dialogFactory.ShowMessageBox(
                            string.Format(Resources.TrackChangesConfirmationTextFormat, originalFileName),
                            Common.Properties.Resources.DialogCaption,
                            MessageBoxButton.OKCancel,
                            MessageBoxImage.Question,
                            MessageBoxResult.None,
                            true);

                        // After OK the option is turned off so the export goes ahead;
                        // TryCloseDocument turns it back on.
                        if (trackChangesConfirmationResult == MessageBoxResult.OK)
                        {
                            word.Options.WarnBeforeSavingPrintingSendingMarkup = false;
                        }
                    }

                    // Null means no prompt was shown. Cancel or any other answer skips the export,
                    // so no PDF is written and no exception is raised.
                    if (trackChangesConfirmationResult == null || trackChangesConfirmationResult == MessageBoxResult.OK)
                    {
                        object fixedFormatExtClassPtr = Type.Missing;
                        // The whole document is exported, so From and To have no effect.
                        // preserveMarkup chooses between markup and plain content, and isPdfA
                        // chooses PDF/A-1 output.
                        wordDocument.ExportAsFixedFormat(
                            OutputFileName: fileName,
                            ExportFormat: WdExportFormat.wdExportFormatPDF,
                            OpenAfterExport: false,
                            OptimizeFor: WdExportOptimizeFor.wdExportOptimizeForPrint,
                            Range: WdExportRange.wdExportAllDocument,
                            From: 1,
                            To: 1,
                            Item: preserveMarkup ? WdExportItem.wdExportDocumentWithMarkup : WdExportItem.wdExportDocumentContent,
                            IncludeDocProperties: false,
                            KeepIRM: true,
                            CreateBookmarks: WdExportCreateBookmarks.wdExportCreateNoBookmarks,
                            DocStructureTags: true,
                            BitmapMissingFonts: true,
                            UseISO19005_1: isPdfA,
                            FixedFormatExtClassPtr: ref fixedFormatExtClassPtr);
                    }
                }
                finally
                {
                    // Runs even when Open threw, in which case wordDocument is null and
                    // TryCloseDocument returns at once.
                    TryCloseDocument(word, wordDocument, isPdfA, trackChangesConfirmationResult, embedTrueTypeFontsState);
                }
            }
            finally
            {
                if (word != null)
                {
                    // From https://learn.microsoft.com/en-us/office/vba/word/how-to/avoid-common-problems-using-word-automation-with-vbnet :
                    // Always call Application.Quit in a finally block. When Word starts, it displays a new window.
                    // If you start Word on demand, you must call Application.Quit when you are done with it to close the Word window that was hidden behind your application's window.
                    // Otherwise, Word remains open and invisible, using up memory and processing time.
                    // This also prevents the server from terminating since clients are still connected.
                    object saveChanges = WdSaveOptions.wdDoNotSaveChanges;
                    // wdDoNotSaveChanges keeps Quit from waiting on a save for any open document.
                    object optional = Type.Missing;
                    object routeDocument = Type.Missing;
                    word.Quit(ref saveChanges, ref optional, ref routeDocument);
                    marshalWrapper.FinalReleaseComObject(word);
                }
            }
        }

        /// <summary>
        /// Undoes the option and font changes made during conversion, then closes the document
        /// without saving and releases it. Only the lost-connection HResult is swallowed while
        /// closing; any other exception propagates out of the caller's finally.
        /// </summary>
        private void TryCloseDocument(
            Microsoft.Office.Interop.Word.Application word,
            Document wordDocument,
            bool isPdfA,
            MessageBoxResult? trackChangesConfirmationResult,
            bool? embedTrueTypeFontsState)
        {
            if (wordDocument == null)
            {
                return;
            }

            // OK is only possible when the option was originally on and has been switched off, so
            // setting it back to true restores it.
            if (trackChangesConfirmationResult == MessageBoxResult.OK)
            {
                word.Options.WarnBeforeSavingPrintingSendingMarkup = true;
            }

            try
            {
                // Restores embedding only when the recorded original was false. A null state means
                // embedding was never touched.
                if (isPdfA && embedTrueTypeFontsState != null && !embedTrueTypeFontsState.Value)
                {
                    wordDocument.EmbedTrueTypeFonts = embedTrueTypeFontsState.Value;
                }

                wordDocument.Saved = true;
                object saveChanges = WdSaveOptions.wdDoNotSaveChanges;
                object optional1 = Type.Missing;
                object optional2 = Type.Missing;
                wordDocument.Close(ref saveChanges, ref optional1, ref optional2);
            }
            catch (Exception ex) when (ex.HResult == RpcDisconnectedErrorCode)
            {
                this.exceptionLogger.Log(ex, false, false);
            }

            // The document reference is released even after a swallowed close failure.
            marshalWrapper.ReleaseComObject(wordDocument);
        }

        /// <summary>
        /// Returns true with requiredName set to the displayed text of the first FILENAME field
        /// found. It searches the main body, then each section's headers, then that section's
        /// footers, in document order. Returns false with null when no such field exists.
        /// Exceptions from Word propagate after cleanup.
        /// </summary>
        public bool SpecificTempFileNameRequired(string sourceFile, out string requiredName)
        {
            Microsoft.Office.Interop.Word.Application word = null;
            Document wordDocument = null;
            requiredName = null;
            // Every COM object reached along the way, including those enumerated in loops, is
            // collected here so the finally can release all of them, whichever return path is
            // taken.
            List<object> wordObjects = new List<object>();
            try
            {
                word = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
                wordDocument = word.Documents.Open(
                    FileName: sourceFile,
                    ReadOnly: true);
                wordObjects.Add(wordDocument);

                Fields mainPartFields = wordDocument.Fields;
                wordObjects.Add(mainPartFields);

                // A match in the body wins over any match in headers or footers.
                if (TryFindFileNameField(mainPartFields, out requiredName))
                {
                    return true;
                }

                Sections sections = wordDocument.Sections;
                wordObjects.Add(sections);
                // Within each section, headers are searched before footers, and the first match
                // ends the whole search.
                foreach (Microsoft.Office.Interop.Word.Section section in sections)
                {
                    wordObjects.Add(section);
                    var headers = section.Headers;
                    wordObjects.Add(headers);
                    foreach (HeaderFooter header in headers)
                    {
                        wordObjects.Add(header);
                        Microsoft.Office.Interop.Word.Range headerRange = header.Range;
                        wordObjects.Add(headerRange);
                        Fields headerFields = headerRange.Fields;
                        wordObjects.Add(headerFields);

                        if (TryFindFileNameField(headerFields, out requiredName))
                        {
                            return true;
                        }
                    }

                    var footers = section.Footers;
                    wordObjects.Add(footers);
                    foreach (HeaderFooter footer in footers)
                    {
                        wordObjects.Add(footer);
                        Microsoft.Office.Interop.Word.Range footerRange = footer.Range;
                        wordObjects.Add(footerRange);
                        Fields footerFields = footerRange.Fields;
                        wordObjects.Add(footerFields);

                        if (TryFindFileNameField(footerFields, out requiredName))
                        {
                            return true;
                        }
                    }
                }

                // With no FILENAME field anywhere, PdfConverter falls back to a generated temp
                // name.
                return false;
            }
            finally
            {
                // The collected document objects are released before this Word instance is quit
                // and finally released.
                marshalWrapper.ReleaseComObjects(wordObjects, true);
                if (word != null)
                {
                    object saveChanges = Type.Missing;
                    object optional = Type.Missing;
                    object routeDocument = Type.Missing;
                    word.Quit(ref saveChanges, ref optional, ref routeDocument);
                    marshalWrapper.FinalReleaseComObject(word);
                }
            }
        }

        /// <summary>
        /// Walks the given fields and returns true with the result text of the first field of type
        /// wdFieldFileName. Returns false with fileName null when none matches. Each enumerated
        /// field is added to the list so the finally releases it, including on an early return.
        /// </summary>
        private bool TryFindFileNameField(Fields fields, out string fileName)
        {
            fileName = null;
            List<object> wordObjects = new List<object>();
            try
            {
                foreach (Field field in fields)
                {
                    wordObjects.Add(field);
                    if (field.Type == WdFieldType.wdFieldFileName)
                    {
                        Microsoft.Office.Interop.Word.Range resultRange = field.Result;
                        wordObjects.Add(resultRange);
                        try
                        {
                            // Result is the range holding the field's current displayed value, so
                            // this reads the shown file name, not the field code.
                            fileName = resultRange.Text;
                        }
                        finally
                        {
                            marshalWrapper.ReleaseComObject(resultRange);
                        }

                        return true;
                    }
                }

                return false;
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(wordObjects, true);
            }
        }
    }
}
