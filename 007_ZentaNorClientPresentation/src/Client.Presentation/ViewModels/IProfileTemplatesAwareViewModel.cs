using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Exposes a logger and a message provider along with the profile template state.
    /// </summary>
    public interface IProfileTemplatesAwareViewModel
    {
        NdProfileTemplate SelectedProfileTemplate { get; set; }

        /// <summary>
        /// Flag that indicates if all profile templates should be disabled. The value does not depend
        /// on the profile templates selected in the viewmodel. The flag value explicitly indicates that
        /// the profile templates combo box should be disabled.
        /// E.g. DLP applies global restrictions to the cabinet and doesn't allow to select any profile.
        /// </summary>
        bool AreProfileTemplatesEnabled { get; set; }

        bool IsBunchLoad { get; set; }
        bool AreProfileAttributesLoading { get; set; }
        ProfileAttributesReactiveList ProfileAttributes { get; }

        /// <summary>
        /// Requires the cabinet id, the administrator flag and the new-document flag with the list,
        /// and no overload omits them.
        /// </summary>
        void SetProfileAttributes(ProfileAttributesReactiveList attributesList, string cabinetId, bool isDocumentAdministrator, bool isNewDocument);
        IExceptionLogger Logger { get;}
        IMessageProvider MessageProvider { get; }
    }
}
