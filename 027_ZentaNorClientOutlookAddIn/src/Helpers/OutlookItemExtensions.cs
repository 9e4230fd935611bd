/*
 * Extension methods give uniform access to properties shared by several Outlook item types and
 * Redemption's RDOMail, by trying casts in a fixed order. The raw-header path reads the transport
 * header property through the item's PropertyAccessor. When the header has no Date line, it
 * appends one built from the sent or creation time. When it has no Received line, it prepends a
 * bare one. It then releases the accessor.
 */
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;
using Redemption;
using System;
using System.Linq;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
	public static class OutlookItemExtensions
	{
		public const string PR_MAIL_HEADER_TAG = @"http://schemas.microsoft.com/mapi/proptag/0x007D001E";

		private const string DATE_TAG = "Date:";
		private const string RECEIVED_TAG = "Received: ";

		/// <summary>
		/// The sent or creation date is passed along only for use as the Date line when the stored
		/// header lacks one.
		/// </summary>
		public static string GetRawHeader(this MailItem mailItem, IMarshalWrapper marshalWrapper)
		{
			var propertyAccessor = mailItem.PropertyAccessor;

			var dateTime = GetSentOnOrCreationDate(mailItem);

			return GetRawHeaderBase(ref propertyAccessor, dateTime, marshalWrapper);
		}

		public static string GetRawHeader(this MeetingItem meetinglItem, IMarshalWrapper marshalWrapper)
		{
			var propertyAccessor = meetinglItem.PropertyAccessor;

			var dateTime = GetSentOnOrCreationDate(meetinglItem);

			return GetRawHeaderBase(ref propertyAccessor, dateTime, marshalWrapper);
		}

		public static string GetRawHeader(this SharingItem sharingItem, IMarshalWrapper marshalWrapper)
		{
			var propertyAccessor = sharingItem.PropertyAccessor;

			var dateTime = GetSentOnOrCreationDate(sharingItem);

			return GetRawHeaderBase(ref propertyAccessor, dateTime, marshalWrapper);
		}

		/// <summary>
		/// Appointments have no sent date here, so their creation time is used.
		/// </summary>
		public static string GetRawHeader(this AppointmentItem appointmentItem, IMarshalWrapper marshalWrapper)
		{
			var propertyAccessor = appointmentItem.PropertyAccessor;

			var dateTime = appointmentItem.CreationTime;

			return GetRawHeaderBase(ref propertyAccessor, dateTime, marshalWrapper);
		}

		public static DateTime GetSentOnOrCreationDate(this MeetingItem meetingItem)
		{
			return !meetingItem.Sent ? meetingItem.CreationTime : meetingItem.SentOn;
		}

		/// <summary>
		/// Items not yet sent give their CreationTime, sent ones their SentOn.
		/// </summary>
		public static DateTime GetSentOnOrCreationDate(this MailItem mailItem)
		{
			return !mailItem.Sent ? mailItem.CreationTime : mailItem.SentOn;
		}

		public static DateTime GetSentOnOrCreationDate(this SharingItem sharingItem)
		{
			return !sharingItem.Sent ? sharingItem.CreationTime : sharingItem.SentOn;
		}

		public static DateTime GetSentOnOrCreationDate(this RDOMail rdoMailItem)
		{
			return !rdoMailItem.Sent ? rdoMailItem.CreationTime : rdoMailItem.SentOn;
		}

		/// <summary>
		/// RDOMail is tested first. Appointment, report, sharing, contact and task items give
		/// CreationTime even when sent, and null or any other type gives null.
		/// </summary>
		public static DateTime? GetSentOnOrCreationDate(this object outlookItem)
		{
			switch (outlookItem)
			{
				case RDOMail mailItem:
					return mailItem.GetSentOnOrCreationDate();
				case MailItem mail:
					return mail.GetSentOnOrCreationDate();
				case MeetingItem meeting:
					return meeting.GetSentOnOrCreationDate();
				case AppointmentItem appointment:
					return appointment.CreationTime;
				case ReportItem report:
					return report.CreationTime;
				case SharingItem sharing:
					return sharing.CreationTime;
				case ContactItem contact:
					return contact.CreationTime;
				case TaskItem task:
					return task.CreationTime;
				default:
					return null;
			}
		}

		/// <summary>
		/// The first matching cast decides the result, since every other cast on the same object
		/// yields null; a matched item with a null subject therefore gives null.
		/// </summary>
		public static string GetSubject(this object outlookItem)
		{
			return (outlookItem as RDOMail)?.Subject ??
			       (outlookItem as MailItem)?.Subject ??
			       (outlookItem as MeetingItem)?.Subject ??
			       (outlookItem as AppointmentItem)?.Subject ??
			       (outlookItem as ReportItem)?.Subject ??
			       (outlookItem as SharingItem)?.Subject ??
			       (outlookItem as ContactItem)?.Subject ??
			       (outlookItem as TaskItem)?.Subject;
		}

		/// <summary>
		/// RDOMail is not covered here, so it gives null like any unlisted type.
		/// </summary>
		public static Attachments GetAttachments(this object outlookItem)
		{
			return (outlookItem as MailItem)?.Attachments ??
			       (outlookItem as MeetingItem)?.Attachments ??
			       (outlookItem as AppointmentItem)?.Attachments ??
			       (outlookItem as ReportItem)?.Attachments ??
			       (outlookItem as SharingItem)?.Attachments ??
			       (outlookItem as ContactItem)?.Attachments ??
			       (outlookItem as TaskItem)?.Attachments;
		}

		/// <summary>
		/// Only mail, appointment, meeting and sharing items produce a header; other types give
		/// null.
		/// </summary>
		public static string GetOutlookItemRawHeader(this object outlookItem, IMarshalWrapper marshalWrapper)
		{
			return (outlookItem as MailItem)?.GetRawHeader(marshalWrapper) ??
			       (outlookItem as AppointmentItem)?.GetRawHeader(marshalWrapper) ??
			       (outlookItem as MeetingItem)?.GetRawHeader(marshalWrapper) ??
			       (outlookItem as SharingItem)?.GetRawHeader(marshalWrapper);
		}

		public static PropertyAccessor GetOutlookItemPropertyAccessor(this object outlookItem)
		{
			return (outlookItem as MailItem)?.PropertyAccessor ??
			       (outlookItem as AppointmentItem)?.PropertyAccessor ??
			       (outlookItem as MeetingItem)?.PropertyAccessor ??
			       (outlookItem as ReportItem)?.PropertyAccessor ??
			       (outlookItem as SharingItem)?.PropertyAccessor;
		}

		public static string GetOutlookItemConversationID(this object outlookItem)
		{
			return (outlookItem as MailItem)?.ConversationID ??
			       (outlookItem as AppointmentItem)?.ConversationID ??
			       (outlookItem as MeetingItem)?.ConversationID ??
			       (outlookItem as ReportItem)?.ConversationID ??
			       (outlookItem as SharingItem)?.ConversationID;
		}

		public static string GetOutlookItemEntryID(this object outlookItem)
		{
			return (outlookItem as MailItem)?.EntryID ??
			       (outlookItem as AppointmentItem)?.EntryID ??
			       (outlookItem as MeetingItem)?.EntryID ??
			       (outlookItem as ReportItem)?.EntryID ??
			       (outlookItem as SharingItem)?.EntryID;
		}

		public static string GetOutlookItemSubject(this object outlookItem)
		{
			return (outlookItem as MailItem)?.Subject ??
			       (outlookItem as AppointmentItem)?.Subject ??
			       (outlookItem as MeetingItem)?.Subject ??
			       (outlookItem as ReportItem)?.Subject ??
			       (outlookItem as SharingItem)?.Subject;
		}

		/// <summary>
		/// Unlike GetSentOnOrCreationDate, unsent mail, meeting and sharing items give null rather
		/// than their creation time, while appointments and reports give CreationTime.
		/// </summary>
		public static DateTime? GetOutlookItemSentDate(this object outlookItem)
		{
			return GetSentDateOrNull(outlookItem as MailItem, (mailItem) => mailItem?.Sent == true, (mailItem) => mailItem?.SentOn) ??
			       GetSentDateOrNull(outlookItem as MeetingItem, (meetingItem) => meetingItem?.Sent == true, (meetingItem) => meetingItem?.SentOn) ??
			       GetSentDateOrNull(outlookItem as SharingItem, (sharingItem) => sharingItem?.Sent == true, (sharingItem) => sharingItem?.SentOn) ??
			       (outlookItem as AppointmentItem)?.CreationTime ??
			       (outlookItem as ReportItem)?.CreationTime;
		}

		public static Attachments GetOutlookItemAttachments(this object outlookItem)
		{
			return (outlookItem as MailItem)?.Attachments ??
			       (outlookItem as AppointmentItem)?.Attachments ??
			       (outlookItem as MeetingItem)?.Attachments ??
			       (outlookItem as ReportItem)?.Attachments ??
			       (outlookItem as SharingItem)?.Attachments;
		}

		/// <summary>
		/// messageObject is null when the caller's cast failed, so the checkIsSent lambdas use ?.
		/// and return false, which makes this return null.
		/// </summary>
		private static DateTime? GetSentDateOrNull<T>(T messageObject, Func<T, bool> checkIsSent, Func<T, DateTime?> getSentDate)
		{
			if (!checkIsSent(messageObject))
			{
				return null;
			}

			return getSentDate(messageObject);
		}

		/// <summary>
		/// The check is case-sensitive and needs the trailing space; when it is absent, a bare
		/// "Received: " line is put in front of the header.
		/// </summary>
		private static string TryAddReceivedTag(string header)
		{
			if (!header.Contains(RECEIVED_TAG))
			{
				header = RECEIVED_TAG + Environment.NewLine + header;
			}

			return header;
		}

		/// <summary>
		/// Any exception from GetProperty or the cast leaves the result empty, which
		/// GetRawHeaderBase then completes with a Date line.
		/// </summary>
		private static string GetRawHeaderImpl(PropertyAccessor propertyAccessor)
		{
			var result = string.Empty;
			try
			{
				result = (string)propertyAccessor.GetProperty(PR_MAIL_HEADER_TAG);
			}
			catch
			{
				//happen when item not saved or has no header
			}

			return result;
		}

		/// <summary>
		/// propertyAccessor is passed by ref so the caller's variable is cleared after the COM
		/// object is released in the finally block, which runs even when reading fails. Example: an
		/// empty header becomes a Date line from AddDateTag, and then "Received: " and a newline
		/// are prepended.
		/// </summary>
		private static string GetRawHeaderBase(ref PropertyAccessor propertyAccessor, DateTime date, IMarshalWrapper marshalWrapper)
		{
			try
			{
				var result = GetRawHeaderImpl(propertyAccessor);


				if (string.IsNullOrEmpty(result) || !result.Contains(DATE_TAG))
				{
					// AddDateTag's output is appended, so the existing header text stays ahead of
					// the new Date line.
					result += AddDateTag(result, date);
				}

				result = TryAddReceivedTag(result);

				return result;
			}
			finally
			{
				marshalWrapper.ReleaseComObject(propertyAccessor);
				propertyAccessor = null;
			}
		}

		/// <summary>
		/// A newline is inserted before the Date line only when the header is non-empty and does
		/// not already end with one, so the new field starts on its own line; the date part comes
		/// from ToRfc822.
		/// </summary>
		private static string AddDateTag(string header, DateTime date)
		{
			var eoln = string.Empty;
			if (header != null && header.Any() && !header.EndsWith(Environment.NewLine))
			{
				eoln = Environment.NewLine;
			}

			return $"{eoln}{DATE_TAG} {date.ToRfc822()}";
		}
	}
}
