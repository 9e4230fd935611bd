/*
 * A yes-or-no check of whether a string is an email address.
 */
namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IEmailAddressValidationHelper
	{
		bool IsValidEmail(string supposedEmailAddress);
	}
}
