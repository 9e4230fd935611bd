/*
 * Hands out decrypted copies of emails by entry id and takes them back.
 */
namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IDecryptedEmailsManager
	{
		object GetDecryptedEmailCopy(string entryId);

		void ReleaseDecryptedEmailCopy(string originalEntryId);
	}
}
