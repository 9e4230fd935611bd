using ZentaNor.Client.Common.Contracts.Infrastructure;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// What the save dialogs of e-mails suggest locations from: the e-mail address the suggestions are kept for, and whether
    /// the profile values of the chosen location are kept for it.
    /// </summary>
    public class SuggestedLocationsLoadingData
    {
        public SuggestedLocationsLoadingData()
        {
        }

        public SuggestedLocationsLoadingData(string emailAddress, RetainProfileAttributeMode retainProfileAttributesMode)
        {
            EmailAddress = emailAddress;
            RetainProfileAttributesMode = retainProfileAttributesMode;
        }

        public string EmailAddress { get; set; }

        public RetainProfileAttributeMode RetainProfileAttributesMode { get; set; }
    }
}
