/*
 * Edits the attachments of an Outlook item by saving chosen attachments to local files, detaching
 * the originals and attaching replacements. CreateAttachmentArchive replaces a set of attachments
 * with one zip archive. RenameAndConvertAttachments re-adds selected attachments under user-edited
 * names and positions, and optionally converts them to PDF first. Both paths call SaveAttachment,
 * then DetachDocuments and AttachDocuments inside the container's cursor-restore scope. The field
 * attachedElementsStartingFromPdf is reset at the start of each rename run and read only when
 * reattaching fails.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using ZentaNor.Client.Common.Contracts.Models;
	using ZentaNor.Client.Presentation.Infrastructure;
	using ZentaNor.Client.Presentation.ViewModels;

	public partial class OutlookAddIn
	{
		/// <summary>
		/// Embedded Outlook items take their base name from DisplayName and other attachments from
		/// FileName, while the extension always comes from FileName. An empty input throws instead
		/// of yielding an empty sequence. The Select is not materialized, so each Outlook
		/// attachment is read again whenever the result is enumerated.
		/// </summary>
		private IEnumerable<AttachmentModel> GetAttachmentModels(IEnumerable<Microsoft.Office.Interop.Outlook.Attachment> attachments)
		{
			ZentaNor.Client.Common.Helpers.Guard.ArgumentNotNull(attachments, nameof(attachments));

			if (!attachments.Any())
			{
				throw new InvalidOperationException("attachments list should not be empty");
			}

			//converting Outlook.Attachment to AttachmentModel
			return attachments.Select(attachment =>
				new AttachmentModel()
				{
					AttachmentNameWithoutExtension = attachment.Type == Microsoft.Office.Interop.Outlook.OlAttachmentType.olEmbeddeditem
						? Path.GetFileNameWithoutExtension(attachment.DisplayName)
						: Path.GetFileNameWithoutExtension(attachment.FileName),
					AttachmentExtension = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization.GetFileExtensionWithoutDot(attachment.FileName),
					OriginalMailAttachmentObject = attachment
				});
		}

		/// <summary>
		/// Returns false for an empty list, a blank zip path or any logged exception, and true
		/// otherwise.
		/// </summary>
		private bool CreateAttachmentArchive(List<AttachmentModel> attachments, string archiveName, ZentaNor.Client.OutlookAddIn.Interfaces.IAttachmentsContainer attachmentsContainer)
		{
			var savedAttachments = new List<AttachmentEditInfo>();
			try
			{
				if (!attachments.Any())
				{
					return false;
				}

				foreach (var attachment in attachments)
				{
					var outlookAttachment = attachment.OriginalMailAttachmentObject as Microsoft.Office.Interop.Outlook.Attachment;
					var savedAttachment = this.SaveAttachment(attachmentsContainer.OutlookItem, outlookAttachment, attachment.AttachmentNameWithoutExtension, attachment.AttachmentExtension);
					savedAttachments.Add(savedAttachment);
				}

				var zipFileName = this.Adapter.CreateZipArchive(savedAttachments.Select(i => i.LocalFileName).ToList(), archiveName);

				if (string.IsNullOrWhiteSpace(zipFileName))
				{
					return false;
				}

				// The originals are detached only after the zip exists, so a failed archive step
				// leaves the message untouched.
				using (attachmentsContainer.CreateRestoreCursorPositionScope())
				{
					this.DetachDocuments(savedAttachments, attachmentsContainer);

					// If the zip cannot be attached, the attachments already detached are put
					// back. The method still returns true in that case.
					if (!attachmentsContainer.TryAttachDocument(archiveName, zipFileName))
					{
						var failedToDetachAttachments = savedAttachments.Where(i => i.IsDetached).ToList();
						this.AttachDocuments(failedToDetachAttachments, attachmentsContainer, false);
					}
				}

				return true;
			}
			catch (System.Exception ex)
			{
				this.ExceptionLogger.Log(ex, true, false);
				return false;
			}
		}

		/// <summary>
		/// Only attachments picked by GetAttachmentThatShouldBeDetached are saved, detached and
		/// re-added. An empty pick counts as full success for both rename and conversion.
		/// </summary>
		private EditAttachmentsResult RenameAndConvertAttachments(
			IEnumerable<AttachmentViewModel> attachmentsViewModels,
			ZentaNor.Client.OutlookAddIn.Interfaces.IAttachmentsContainer attachmentsContainer)
		{
			attachedElementsStartingFromPdf = new List<int>();
			var originalAttachmentsList = attachmentsViewModels.ToList();
			var attachmetsThatShouldBeDetached = this.GetAttachmentThatShouldBeDetached(originalAttachmentsList);

			if (!attachmetsThatShouldBeDetached.Any())
			{
				return new EditAttachmentsResult()
				{
					WasConvertedToPdfSeccessfuly = true,
					WasRenamedSuccessfuly = true
				};
			}

			var modifiedAttachmentInfos = this.SaveAndRenameAttachments(attachmetsThatShouldBeDetached, originalAttachmentsList, attachmentsContainer);
			var containsConvertableAttachments = attachmentsViewModels.Any(attachments => attachments.ShouldBeConvertedToPdf);

			// A null result means saving failed before anything was detached. If no name or
			// position changed, rename still counts as done. Otherwise rename fails, and
			// conversion counts as done only when no PDF was requested.
			if (modifiedAttachmentInfos == null)
			{
				if ((!attachmetsThatShouldBeDetached.Any(attachment => this.IsAttachmentNameChanged(attachment))
					&& !attachmetsThatShouldBeDetached.Any(attachment => this.IsAttachmentIndexChanged(attachment, originalAttachmentsList))))
				{
					return new EditAttachmentsResult()
					{
						WasRenamedSuccessfuly = true,
						WasConvertedToPdfSeccessfuly = false
					};
				}

				return new EditAttachmentsResult()
				{
					WasRenamedSuccessfuly = false,
					WasConvertedToPdfSeccessfuly = !containsConvertableAttachments
				};
			}

			var wasRenamedSuccessfuly = true;
			// Conversion runs before anything is detached, and its outcome is passed to
			// AttachDocuments as the flag.
			var wasConvertedToPdfSuccessfuly = this.ConvertAttachmentsToPDF(modifiedAttachmentInfos);

			using (attachmentsContainer.CreateRestoreCursorPositionScope())
			{
				try
				{
					this.DetachDocuments(modifiedAttachmentInfos, attachmentsContainer);
					// Sorting by the 1-based desired index lets ascending reattachment rebuild the
					// user's order.
					modifiedAttachmentInfos = modifiedAttachmentInfos.OrderBy(attachment => attachment.DesiredAttachmentIndex).ToList();

					this.AttachDocuments(modifiedAttachmentInfos, attachmentsContainer, wasConvertedToPdfSuccessfuly);
				}
				catch (System.Exception ex)
				{
					this.ExceptionLogger.Log(ex);

					// We need to delete only if convertd from pdf attachments were renamed
					if (wasConvertedToPdfSuccessfuly & containsConvertableAttachments)
					{
						wasConvertedToPdfSuccessfuly = false;
					}
					else
					{
						wasRenamedSuccessfuly = false;
					}

					// Every item whose desired index is at or above the first recorded index is
					// detached, highest index first, so earlier positions do not shift. The items
					// are then re-added with the flag now false. Example: with a first entry of 3
					// and items at 2, 3 and 5, index 5 is detached, then 3, and both are
					// reattached.
					if (attachedElementsStartingFromPdf.Any())
					{
						wasConvertedToPdfSuccessfuly = false;

						var attachmentsToDetach = modifiedAttachmentInfos
							.Where(attachmentInfo => attachmentInfo.DesiredAttachmentIndex >= attachedElementsStartingFromPdf.First()).ToList();

						foreach (var attachment in attachmentsToDetach.OrderByDescending(attachment => attachment.DesiredAttachmentIndex))
						{
							attachmentsContainer.DetachDocument(attachment.DesiredAttachmentIndex);
						}

						this.AttachDocuments(attachmentsToDetach, attachmentsContainer, wasConvertedToPdfSuccessfuly);
						attachedElementsStartingFromPdf = new List<int>();
					}
				}
			}

			return new EditAttachmentsResult()
			{
				WasRenamedSuccessfuly = wasRenamedSuccessfuly,
				WasConvertedToPdfSeccessfuly = wasConvertedToPdfSuccessfuly
			};
		}

		/// <summary>
		/// Any failure discards the partial list and returns null, which sends the caller into its
		/// no-change branch.
		/// </summary>
		private List<AttachmentEditInfo> SaveAndRenameAttachments(IEnumerable<AttachmentViewModel> attachmetsThatShouldBeDetached,
			List<AttachmentViewModel> originalAttachmentsList,
			ZentaNor.Client.OutlookAddIn.Interfaces.IAttachmentsContainer attachmentsContainer)
		{
			var modifiedAttachmentInfos = new List<AttachmentEditInfo>();

			try
			{
				foreach (var attachment in attachmetsThatShouldBeDetached)
				{
					var outlookAttachment = (Microsoft.Office.Interop.Outlook.Attachment)attachment.Model.OriginalMailAttachmentObject;
					var modifiedAttachmentInfo = this.SaveAttachment(
						attachmentsContainer.OutlookItem,
						outlookAttachment,
						attachment.UserModifiedAttachmentNameWithoutExtension,
						attachment.Model.AttachmentExtension);

					modifiedAttachmentInfo.ShouldBeConvertedToPdf = attachment.ShouldBeConvertedToPdf;
					// The position in the full list is 0-based, so the third attachment gets index
					// 3. An item absent from the list would get 0.
					modifiedAttachmentInfo.DesiredAttachmentIndex = originalAttachmentsList.IndexOf(attachment) + 1;

					modifiedAttachmentInfos.Add(modifiedAttachmentInfo);
				}
			}
			catch (System.Exception ex)
			{
				this.ExceptionLogger.Log(ex);
				modifiedAttachmentInfos = null;
			}

			return modifiedAttachmentInfos;
		}

		/// <summary>
		/// Each attachment marked for PDF gets PDFLocalFileName set from an Adapter conversion of
		/// its local file. The first exception stops the loop and returns false, and items
		/// converted before it keep their PDF file names.
		/// </summary>
		private bool ConvertAttachmentsToPDF(List<AttachmentEditInfo> attachments)
		{
			if (!attachments.Any(attachment => attachment.ShouldBeConvertedToPdf))
			{
				return true;
			}

			try
			{
				foreach (var attachment in attachments.Where(attachment => attachment.ShouldBeConvertedToPdf))
				{
					var pdfLocalFileName = this.Adapter.CreateUniqueAttachmentByNameAndSource(
						new Common.Contracts.Models.CreateUniqueAttachmentRequest()
						{
							DesiredFileName = attachment.DisplayName,
							SourceFileName = attachment.LocalFileName,
							ConvertToPdf = true,
							IsPdfA = false,
							PreserveAttachmentMarkup = this.preserveAttachmentMarkup.Value
						});

					attachment.PDFLocalFileName = pdfLocalFileName;
				}

				return true;
			}
			catch (System.Exception ex)
			{
				this.ExceptionLogger.Log(ex);
			}

			return false;
		}
	}
}
