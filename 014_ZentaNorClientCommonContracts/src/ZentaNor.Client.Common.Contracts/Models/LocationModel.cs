namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Runtime.Serialization;
    using ZentaNor.Rest.Contracts.Models.V2;

    /// <summary>
    /// Contains Save Location Model.
    /// </summary>
    [DataContract]
    public class LocationModel : SaveModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocationModel"/> class.
        /// </summary>
        /// <param name="selectedLocationModel">Selected directory.</param>
        public LocationModel(StorageItemInfo selectedLocationModel)
        {
            // The selected location goes to the inherited SelectedDirectoryModel, which IsValid
            // checks together with CurrentCabinet.
            this.SelectedDirectoryModel = selectedLocationModel;
        }

        /// <summary>
        /// Gets or sets LocationPath.
        /// </summary>
        [DataMember]
        public string LocationPath { get; set; }

        /// <summary>
        /// Gets or sets TreeLocationPath.
        /// </summary>
        [DataMember]
        public string TreeLocationPath { get; set; }

        /// <summary>
        /// Gets or sets CurrentCabinetId.
        /// </summary>
        [DataMember]
        public string CurrentCabinetId { get; set; }
        
        /// <summary>
        /// Gets or sets Location Profile Attributes.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<ProfileAttribute> LocationProfileAttributes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether allow closed attributes or not.
        /// </summary>
        [DataMember]
        public bool AllowClosedAttributes { get; set; }

        /// <summary>
        /// Gets or sets Validation Error.
        /// </summary>
        [IgnoreDataMember]
        public string ValidationError { get; set; }

        /// <summary>
        /// Checks security and location for save validation.
        /// </summary>
        /// <param name="permissionsList">Permission List.</param>
        /// <returns>Is valid or not.</returns>
        public bool IsValid(ContainerPermission permissionsList)
        {
            // IsValid overwrites ValidationError on every call, so the property always reflects
            // the latest check. That property is excluded from serialization.
            this.ValidationError = ValidationHelper.ValidateContainerForSaving(permissionsList, this.CurrentCabinet, this.SelectedDirectoryModel);
            // A null, empty or whitespace-only message counts as valid.
            return string.IsNullOrWhiteSpace(this.ValidationError);
        }
    }
}
