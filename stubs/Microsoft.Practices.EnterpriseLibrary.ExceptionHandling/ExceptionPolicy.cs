// Stand-in for Enterprise Library's ExceptionPolicy (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling): the static entry
// point that handles exceptions with the ExceptionManager set for the application (a plain one until one is set).
using System;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public static class ExceptionPolicy
    {
        private static ExceptionManager manager;

        /// <summary>
        /// When no manager is set, this stub builds a default one, whereas Enterprise Library
        /// throws.
        /// </summary>
        private static ExceptionManager Manager => manager ?? (manager = new ExceptionPolicyFactory().CreateManager());

        public static void SetExceptionManager(ExceptionManager exceptionManager, bool throwIfSet = true)
        {
            if (manager != null && throwIfSet)
            {
                throw new InvalidOperationException("The exception manager is already set.");
            }

            manager = exceptionManager;
        }

        public static bool HandleException(Exception exceptionToHandle, string policyName) => Manager.HandleException(exceptionToHandle, policyName);
    }
}
