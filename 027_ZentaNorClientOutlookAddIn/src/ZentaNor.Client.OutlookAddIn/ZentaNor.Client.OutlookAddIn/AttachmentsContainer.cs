/*
 * Adds and removes attachments on the Outlook item held in OutlookItem, using one lock so
 * attachment changes run one at a time. TryAttachDocument wraps AttachFile in the scope returned
 * by CreateRestoreCursorPositionScope. That scope records the editor selection before the change
 * and moves it back afterwards. COM failures become a boolean result, a user message or a log
 * entry. DetachDocument and the body-format query test the item against several Outlook item types
 * in turn and use the first match. The attachment handlers refresh two ribbon buttons, and a
 * removal also clears stored data for that attachment's display name.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.IoC;
using Exception = System.Exception;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;

namespace ZentaNor.Client.OutlookAddIn
{
    public partial class AttachmentsContainer : IAttachmentsContainer, IDisposable
    {
        /// <summary>
        /// COM error codes that TryAttachDocument compares against COMException.ErrorCode to choose
        /// its reaction.
        /// </summary>
        private const int ATTACH_LIMIT_ERROR = -2147467259;
        private const int OPERATION_CANCELED_ERROR = -2147467260;

        /// <summary>
        /// Shared by AttachFile and DetachDocument, so adding and removing attachments never
        /// overlap.
        /// </summary>
        private readonly object locker = new object();
        private readonly IExceptionLogger exceptionLogger;
        private readonly IMarshalWrapper marshalWrapper;
        private readonly IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper;
        private readonly Action<string> showMessageAction;
        /// <summary>
        /// Called on every MailEditor read, so each read gets a new editor reference, and that
        /// reference may be null.
        /// </summary>
        private readonly Func<dynamic> retrieveEditorFunc;

        public dynamic OutlookItem { get; private set; }

        public dynamic MailEditor => retrieveEditorFunc();

        private void AttachFile(string fileName, string localFileName)
        {
            Microsoft.Office.Interop.Outlook.Attachments attachments;

            lock (locker)
            {
                attachments = (OutlookItem as dynamic).Attachments;

                // Passes localFileName as the source path and fileName as the display name, stores
                // the file by value, and leaves the position to Outlook.
                ExceptionHelper.IoRetry(() => attachments.Add(localFileName, OlAttachmentType.olByValue, Type.Missing,
                    fileName));
            }
        }

        /// <summary>
        /// Returns true when the file was attached or when the cancel code came back. Returns false
        /// for an empty path or any other failure.
        /// </summary>
        public bool TryAttachDocument(string fileName, string localFileName)
        {
            if (string.IsNullOrEmpty(localFileName))
            {
                return false;
            }

            try
            {
                // The scope is disposed right after the attach, which puts the cursor back before
                // the result is returned.
                using (CreateRestoreCursorPositionScope())
                {
                    AttachFile(fileName, localFileName);
                }

                return true;
            }
            catch (COMException ex)
            {
                // A cancelled attach is only logged and counts as success.
                if (ex.ErrorCode == OPERATION_CANCELED_ERROR)
                {
                    exceptionLogger.Log(ex);
                    return true;
                }

                if (ex.ErrorCode == ATTACH_LIMIT_ERROR)
                {
                    // The limit code is reported to the user with the file name and COM message
                    // instead of going to the exception handler.
                    showMessageAction(string.Format(Resources.CannotAttachFile, fileName, ex.Message));
                }
                else
                {
                    exceptionLogger.Handle(ex);
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Handle(ex);
            }

            return false;
        }

        private void InvalidateAttachmentOperationButtons()
        {
            Globals.ThisAddIn.InvalidateControl(RibbonControlsIds.BUTTON_EDIT_ATTACHMENTS);
            Globals.ThisAddIn.InvalidateControl(RibbonControlsIds.BUTTON_ZIP_ATTACHMENTS);
        }

        /// <summary>
        /// Only refreshes the edit and zip ribbon buttons so their state follows the new attachment
        /// count.
        /// </summary>
        private void AttachmentAdded(Attachment attachment)
        {
            InvalidateAttachmentOperationButtons();
        }

        private void AttachmentRemoved(Attachment attachment)
        {
            InvalidateAttachmentOperationButtons();

            // Stored document data is looked up by the attachment's display name, so it is cleared
            // only after the buttons have been refreshed.
            emailAttachmentsRegistrationHelper.ClearNdDocumentData(OutlookItem, attachment.DisplayName);
        }

        /// <summary>
        /// Returns Disposable.Empty when there is no editor or the selection cannot be read. In
        /// that case, disposing does nothing.
        /// </summary>
        public IDisposable CreateRestoreCursorPositionScope()
        {
            var objectsToDispose = new List<object>();

            try
            {
                var editor = MailEditor;
                if (editor == null)
                {
                    return Disposable.Empty;
                }

                // Each COM object taken here is collected so it can be released on dispose, or at
                // once if setup fails.
                objectsToDispose.Add(editor);
                var application = editor.Parent;
                objectsToDispose.Add(application);
                var selection = application.Selection;
                objectsToDispose.Add(selection);
                var selectionStart = (int) selection.Start;
                var selectionEnd = (int) selection.End;
                // Story length is saved so the text inserted during the scope can be measured
                // later.
                var storyLength = (int) selection.StoryLength;

                return Disposable.Create(() =>
                {
                    try
                    {
                        selection = application.Selection;
                        objectsToDispose.Add(selection);
                        var newStart = (int) selection.Start;
                        var newEnd = (int) selection.End;
                        var newStoryLength = (int) selection.StoryLength;

                        if (newStart != selectionStart || newEnd != selectionEnd || newStoryLength != storyLength)
                        {
                            // Shifts both ends by the change in story length. For example, a
                            // selection of 10–15 in a 100-character story that grows to 103 is set
                            // back to 13–18. If only the position moved, the offset is 0 and the
                            // old range is restored.
                            var offset = newStoryLength - storyLength;
                            selection.SetRange(selectionStart + offset, selectionEnd + offset);
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex);
                    }
                    finally
                    {
                        // Runs even when restoring fails, so every collected COM reference is
                        // released exactly once.
                        marshalWrapper.ReleaseComObjects(objectsToDispose);
                    }
                });
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
                marshalWrapper.ReleaseComObjects(objectsToDispose);
                return Disposable.Empty;
            }
        }

        public void DetachDocument(int attachmentIndex)
        {
            Microsoft.Office.Interop.Outlook.Attachments attachments;
            lock (locker)
            {
                // Tries each item type in this order and uses the first cast that succeeds. If
                // none succeeds, attachments is null.
                attachments = GetAttachments<MailItem>(mailItem => mailItem.Attachments)
                              ?? GetAttachments<AppointmentItem>(appointmentItem => appointmentItem.Attachments)
                              ?? GetAttachments<MeetingItem>(meetingItem => meetingItem.Attachments)
                              ?? GetAttachments<SharingItem>(sharingItem => sharingItem.Attachments);

                // An index beyond Count makes this return without doing anything, with no error.
                if (attachments == null || attachments.Count < attachmentIndex)
                {
                    return;
                }

                ExceptionHelper.IoRetry(() => attachments.Remove(attachmentIndex));
            }
        }

        public OlBodyFormat GetMailItemBodyFomat()
        {
            // Tries MailItem, then SharingItem, then any non-null item through dynamic. A failed
            // read is logged and gives null, so the next option is tried. If all return null, the
            // enum's default value is returned.
            return GetBodyFormat<MailItem>(mailItem => mailItem.BodyFormat)
                   ?? GetBodyFormat<SharingItem>(sharingItem => sharingItem.BodyFormat)
                   ?? GetBodyFormat<dynamic>(dynamicItem => dynamicItem.BodyFormat) ?? default;
        }

        private OlBodyFormat? GetBodyFormat<T>(Func<T, OlBodyFormat?> getFormatFunc) where T : class
        {
            try
            {
                // "as T" gives null for an item of another type, so the caller moves on to its
                // next option.
                var item = OutlookItem as T;
                return item == null ? (OlBodyFormat?)null : getFormatFunc(item);
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
                return null;
            }
        }

        private List<Attachment> GetAttachmentsList<T>(Func<T, List<Attachment>> getAttachmentsListFunc)
            where T : class
        {
            var item = OutlookItem as T;
            return item == null ? null : getAttachmentsListFunc(item);
        }

        private Microsoft.Office.Interop.Outlook.Attachments GetAttachments<T>(
            Func<T, Microsoft.Office.Interop.Outlook.Attachments> getAttachmentsFunc)
            where T : class
        {
            // Unlike GetBodyFormat, this does not catch exceptions. A failure inside
            // getAttachmentsFunc goes up to DetachDocument.
            var item = OutlookItem as T;
            return item == null ? null : getAttachmentsFunc(item);
        }
    }
}
