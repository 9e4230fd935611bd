using System.Collections.Generic;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
    /// <summary>The members of a user group loaded for the access dialog, or why they could not be shown.</summary>
    public class MembersLoadingResult
    {
        public MembersLoadingResult(string errorMessage, List<NdUserInfo> ndUserInfoes)
        {
            ErrorMessage = errorMessage;
            NdUserInfoes = ndUserInfoes;
        }

        public string ErrorMessage { get; }

        /// <summary>Gets the members; null when they could not be loaded.</summary>
        public List<NdUserInfo> NdUserInfoes { get; }
    }
}
