/*
 * Presents an encrypted Outlook message, read through Redemption's RDOMail, as a document that can
 * be saved to a file. The constructor reads subject, dates and sender once to build a .msg file
 * name and the recipient info. Metadata and extended message info come from a decrypted copy,
 * which the decrypted-emails manager hands out by entry id and ExecuteOnDecryptedCopy releases
 * after each use. SaveAs writes either that decrypted copy or a freshly opened RDO message, and
 * can write only the body as .eml.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.Properties;
using ZentaNor.EmailManagement.OutlookUtilities;
using Redemption;

namespace ZentaNor.Client.OutlookAddIn
{
	public partial class RdoMailEncryptedDocument : IOutlookDocumentForSaving
	{
		private readonly RDOMail rdoMail;
		private readonly IDecryptedEmailsManager decryptedEmailsManager;
		private readonly IExceptionLogger exceptionLogger;
		private readonly IMarshalWrapper marshalWrapper;
		private readonly IOutlookUtilities outlookUtilities;
		private readonly IOutlookDataHelper outlookDataHelper;
		private readonly IEchoingServiceAdapter echoingServiceAdapter;
		private readonly IEmailHelper emailHelper;

		/// <summary>
		/// Captured at construction. SaveAs, Delete and the decrypted-copy calls look the message
		/// up by this id instead of using the rdoMail field.
		/// </summary>
		private string entryId;

		private bool isSaveAsTextEmail;

		/// <summary>
		/// Filled on the first read of ExtendedOutlookMessageInfo and returned on later reads.
		/// </summary>
		private ExtendedOutlookMessageInfo extendedOutlookMessageInfo;

		public RdoMailEncryptedDocument(RDOMail rdoMail,
			IDecryptedEmailsManager decryptedEmailsManager,
			IExceptionLogger exceptionLogger,
			IMarshalWrapper marshalWrapper,
			IOutlookUtilities outlookUtilities,
			IOutlookDataHelper outlookDataHelper,
			IEchoingServiceAdapter echoingServiceAdapter,
			IEmailAddressValidationHelper emailAddressValidationHelper,
			IEmailHelper emailHelper,
			string fileNameToSave = null)
		{
			this.rdoMail = rdoMail;
			this.decryptedEmailsManager = decryptedEmailsManager;
			this.exceptionLogger = exceptionLogger;
			this.marshalWrapper = marshalWrapper;
			this.outlookUtilities = outlookUtilities;
			this.outlookDataHelper = outlookDataHelper;
			this.echoingServiceAdapter = echoingServiceAdapter;
			this.emailHelper = emailHelper;

			RepresentMessageItem = true;

			RepresentOutlookObject = true;

			isSaveAsTextEmail = false;

			entryId = rdoMail.EntryID;

			IsEncrypted = true;

			// Must run before FileName is set, because GetNormalizedSubject reads the Subject,
			// SenderName and SentOnOrCreationDate assigned here.
			LoadDataToBuildFileName(rdoMail);

			// A caller-given name only gets ".msg" appended, so "report" becomes "report.msg".
			FileName = string.IsNullOrWhiteSpace(fileNameToSave) ? GetNormalizedSubject() : $"{fileNameToSave}.msg";

			OutlookMessageRecipientsInfo = new OutlookMessageRecipientsInfo(rdoMail, marshalWrapper, outlookDataHelper, emailAddressValidationHelper);

			CreatetionDate = rdoMail.SentOn;
		}

		public bool IsNew { get; }

		public bool IsReadOnly { get; }

		public bool HasChanges { get; set; }

		public string FileName { get; }

		public bool HasContentProtection { get; }

		public bool IsEncrypted { get; }

		public string DocumentIdentifier => entryId;

		public bool RepresentMessageItem { get; }

		public bool RepresentOutlookObject { get; }

		public DocumentTypeFilterItem DocumentFormat => new DocumentTypeFilterItem
		{
			SaveAsType = (int)OlSaveAsType.olMSGUnicode
		};

		public DateTime? CreatetionDate { get; }

		public OutlookMessageRecipientsInfo OutlookMessageRecipientsInfo { get; }

		/// <summary>
		/// Each read builds a new object and, unless isSaveAsTextEmail is set, fetches and releases
		/// a decrypted copy again for the attachments.
		/// </summary>
		public EmailMetadata EmailMetadata => new EmailMetadata
		{
			Attachments = isSaveAsTextEmail
				? null
				: ExecuteOnDecryptedCopy(
					outlookObject => emailHelper.GetAttachments(outlookObject, IsEncrypted)),
			Subject = Subject,
			From = OutlookMessageRecipientsInfo?.From,
			ToRecipients = OutlookMessageRecipientsInfo?.To,
			CcRecipients = OutlookMessageRecipientsInfo?.CC,
			EmailId = ExtendedOutlookMessageInfo?.MessageID,
			ConversationId = ExtendedOutlookMessageInfo?.ConversationId,
			EmlConversationId = ExtendedOutlookMessageInfo?.EmlConversationId
		};

		public object OutlookItem { get; }

		public DateTime? SentOnOrCreationDate { get; set; }

		public string SenderName { get; set; }

		public string Subject { get; set; }

		public ExtendedOutlookMessageInfo ExtendedOutlookMessageInfo => BuildExtendedOutlookMessageInfo();

		public void Save()
		{
			throw new NotSupportedException();
		}

		public void SaveAs(string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType)
		{
			// The decrypted copy is written only when the service asks for decrypted S/MIME files
			// and the item is still encrypted. The .eml path needs both the olTXT format and a
			// name ending in ".eml", checked case-sensitively.
			bool needToWriteDecryptedVersion = echoingServiceAdapter.GetFileSMIMEDecrypted() && outlookUtilities.IsEncryptedItem(entryId);
			bool isFileWithEmlExtension = fileFormat.SaveAsType == (int)OlSaveAsType.olTXT && fileName.EndsWith(".eml");
			if (needToWriteDecryptedVersion)
			{
				dynamic decryptedEmailCopy = decryptedEmailsManager.GetDecryptedEmailCopy(entryId);

				// If the .eml body save is disabled or returns false, execution falls through to a
				// normal SaveAs in the requested format.
				if (isFileWithEmlExtension && echoingServiceAdapter.GetSaveEmailBodiesWithRdo() && emailHelper.SaveMessageBodyAsEml(decryptedEmailCopy, fileName))
				{
					return;
				}

				decryptedEmailCopy.SaveAs(fileName, (OlSaveAsType)fileFormat.SaveAsType);
			}
			else
			{
				// These locals shadow the rdoMail field and are released in finally even when the
				// .eml path returns early.
				RDOSession rdoSession = outlookUtilities.GetCurrentOutlookRdoSession(true);
				RDOMail rdoMail = rdoSession.GetMessageFromID(entryId);

				try
				{
					if (isFileWithEmlExtension && echoingServiceAdapter.GetSaveEmailBodiesWithRdo() && emailHelper.SaveRdoMessageBodyAsEml(rdoMail, fileName))
					{
						return;
					}

					// The same numeric SaveAsType is cast to rdoSaveAsType here, while the other
					// branch casts it to OlSaveAsType.
					rdoMail.SaveAs(fileName, (rdoSaveAsType)fileFormat.SaveAsType);
				}
				finally
				{
					marshalWrapper.ReleaseComObject(rdoSession);
					marshalWrapper.ReleaseComObject(rdoMail);
				}
			}
		}

		public void SaveCopyAs(string fileName)
		{
			throw new NotImplementedException();
		}

		public void Activate()
		{
			throw new NotImplementedException();
		}

		public void SetStamp(StampInfo stampInfo)
		{
			throw new NotImplementedException();
		}

		public void Close()
		{
			throw new NotImplementedException();
		}

		public bool CheckIfShouldBeClosedAfterSaveAs(string oldFileName, string newFileName)
		{
			throw new NotImplementedException();
		}

		public void ReopenDocumentIfExported(string fileName, DocumentTypeFilterItem fileFormat)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Releases only the RDOMail passed to the constructor, because sessions and messages
		/// opened by id are released where they are obtained.
		/// </summary>
		public void Dispose()
		{
			marshalWrapper.ReleaseComObject(rdoMail);
		}

		public void CacheNativeOutlookObject()
		{
		}

		public void ClearCachedNativeOutlookObject()
		{
		}

		public void Delete()
		{
			RDOSession rdoSession = outlookUtilities.GetCurrentOutlookRdoSession(true);
			RDOMail rdoMail = rdoSession.GetMessageFromID(entryId);

			try
			{ 
				// Moves the message to Deleted Items instead of removing it permanently.
				rdoMail.Delete(redDeleteFlags.dfMoveToDeletedItems);
			}
			finally
			{
				marshalWrapper.ReleaseComObject(rdoSession);
				marshalWrapper.ReleaseComObject(rdoMail);
			}
		}

		public object GetMessageObject()
		{
			throw new NotImplementedException();
		}

		public bool WasMessagePreviouslySavedToOutlook()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// When normalization leaves the subject blank, the name is built from sender text plus
		/// sent-on text instead. It is then cropped and given ".msg".
		/// </summary>
		private string GetNormalizedSubject()
		{
			var subject = FileNameNormalization.Normalize(Subject);

			if (string.IsNullOrWhiteSpace(subject))
			{
				subject = GetDefaultSubjectNameWithoutExtension();
			}

			subject = FileNameNormalization.CropIfExceedMaximumLength(subject);

			return $"{subject}.msg";
		}

		private string GetDefaultSubjectNameWithoutExtension()
		{
			var suffix = GetDateSentOn();

			return string.Format(
				Resources.MessageFileNameFormatString,
				SenderName + suffix);
		}

		private string GetDateSentOn()
		{
			// A null date or DateTime.MinValue gives an empty suffix, so only the sender text
			// remains.
			return FileNameNormalization.Normalize(SentOnOrCreationDate is { } dateSentOn && dateSentOn > DateTime.MinValue
				? string.Format(Resources.MessageSentOnFormatString, dateSentOn.ToString("g")) : string.Empty, "_");
		}

		private void LoadDataToBuildFileName(object outlookItem)
		{
			Subject = rdoMail.Subject;
			// Unsent messages use CreationTime. SpecifyKind marks the value as Local without
			// converting it.
			var sentOnOrCreationDate = rdoMail.Sent
				? rdoMail.SentOn
				: rdoMail.CreationTime;

			SentOnOrCreationDate = DateTime.SpecifyKind(sentOnOrCreationDate, DateTimeKind.Local);
			SenderName = GetSenderName(outlookItem);
		}

		private string GetSenderName(object outlookItem)
		{
			string senderName;

			try
			{
				// Any exception while reading the sender gives an empty name. A null SenderName
				// falls back to the sender address.
				senderName = rdoMail.SenderName ?? rdoMail.SenderEmailAddress;
			}
			catch
			{
				senderName = string.Empty;
			}

			if (!string.IsNullOrWhiteSpace(senderName))
			{
				senderName = FileNameNormalization.Normalize(senderName);

				return string.Format(Resources.MessageSenderFormatString, senderName);
			}

			return string.Empty;
		}

		private ExtendedOutlookMessageInfo BuildExtendedOutlookMessageInfo()
		{
			if (extendedOutlookMessageInfo != null)
			{
				return extendedOutlookMessageInfo;
			}

			extendedOutlookMessageInfo = ExecuteOnDecryptedCopy(
				outlookObject => new ExtendedOutlookMessageInfo(
					outlookObject,
					outlookUtilities,
					marshalWrapper));

			return extendedOutlookMessageInfo;
		}

		private T ExecuteOnDecryptedCopy<T>(Func<MailItem, T> function)
		{
			// The session is not passed to the function and is only released in finally.
			var ol = outlookDataHelper.GetOutlookApplicationSession();
			MailItem outlookObject = (MailItem)decryptedEmailsManager.GetDecryptedEmailCopy(entryId);

			try
			{
				return function(outlookObject);
			}
			finally
			{
				// IsEncrypted is set to true in the constructor, so every call returns the copy to
				// the manager.
				if (IsEncrypted)
				{
					decryptedEmailsManager.ReleaseDecryptedEmailCopy(entryId);
				}

				marshalWrapper.ReleaseComObject(ol);
			}
		}
	}
}
