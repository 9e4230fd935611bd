/*
 * Tracks which items, by id, should get a send-and-file prompt, kept in memory for the life of
 * this instance.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
    public class SendAndFileRegistrationHelper : Interfaces.ISendAndFileRegistrationHelper
    {
        /// <summary>
        /// A set, so registering an id twice keeps one entry, and unregistering an id that is
        /// absent does nothing.
        /// </summary>
        private readonly HashSet<string> registeredIds = new HashSet<string>();

        public void RegisterEmailForPrompt(string ndItemId)
        {
            registeredIds.Add(ndItemId);
        }

        public void UnregisterEmailForPrompt(string ndItemId)
        {
            registeredIds.Remove(ndItemId);
        }

        public bool IsRegisteredForPrompt(string ndItemId)
        {
            return registeredIds.Contains(ndItemId);
        }
    }
}
