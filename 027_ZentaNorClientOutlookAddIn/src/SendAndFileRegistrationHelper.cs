/*
 * Tracks which items, keyed by ndItemId, are registered for a prompt.
 */
namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface ISendAndFileRegistrationHelper
	{
		void RegisterEmailForPrompt(string ndItemId);

		void UnregisterEmailForPrompt(string ndItemId);

		bool IsRegisteredForPrompt(string ndItemId);
	}
}
