using System;
using System.Net.Mail;
using ZentaNor.Client.OutlookAddIn.Interfaces;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
	/// <summary>
	/// Tells an SMTP address (such as the sender's address read from Exchange) from an Exchange (X.500) address or other text.
	/// </summary>
	public class EmailAddressValidationHelper : IEmailAddressValidationHelper
	{
		public bool IsValidEmail(string supposedEmailAddress)
		{
			// Null, empty and whitespace give false without reaching the parser.
			if (string.IsNullOrWhiteSpace(supposedEmailAddress))
			{
				return false;
			}

			try
			{
				return new MailAddress(supposedEmailAddress).Address == supposedEmailAddress.Trim();
			}
			catch (FormatException)
			{
				return false;
			}
		}
	}
}
