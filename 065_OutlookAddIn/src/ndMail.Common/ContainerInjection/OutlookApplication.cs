using Redemption;
using ZentaNor.EmailManagement.OutlookUtilities;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace ZentaNor.ndMail.Common.ContainerInjection
{
    /// <summary>
    /// The running Outlook of the ndMail add-in, handed in by the add-in's start, and its Redemption session.
    /// </summary>
    public static class OutlookApplication
    {
        private static IOutlookUtilities outlookUtilities;

        public static Application Current { get; private set; }

        public static void Initialize(Application application)
        {
            var utilities = new OutlookUtilitiesFactory().OutlookUtilitiesInstance;
            utilities.Initialize(application);

            outlookUtilities = utilities;
            Current = application;
        }

        public static RDOSession GetCurrentOutlookRdoSession()
        {
            return outlookUtilities.GetCurrentOutlookRdoSession();
        }
    }
}
