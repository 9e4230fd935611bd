/*
 * Extends SaveModelBase with the data for a save: target document, file name and extension,
 * version flags, client credentials, location path and overwrite answer. DataMember properties are
 * serialized. The custom navigation path, supported file types, the after-save command Result and
 * the initial metadata live only in memory. They come back null or default after deserialization.
 */
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Client.Enums;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Client.Common.Properties;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class SaveModel : SaveModelBase
    {
        [DataMember]
        public DocumentInfo SelectedItemModel { get; set; }

        [DataMember]
        public DocumentEchoInfo DocumentEchoInfo { get; set; }

        /// <summary>
        /// Data annotations validation reports the EmptyField resource for a null, empty or
        /// whitespace-only name. The DisplayName attribute supplies the label "File Name".
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "EmptyField")]
        [DisplayName("File Name")]
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public DocumentTypeFilterItem SelectedExtension { get; set; }

        [DataMember]
        public string VersionDescription { get; set; }

        [DataMember]
        public bool IsNewVersion { get; set; }

        [DataMember]
        public bool IsNew { get; set; }

        [DataMember]
        public bool IsOfficialVersion { get; set; }

        [DataMember]
        public string ClientId { get; set; }

        [DataMember]
        public string ClientSecret { get; set; }

        /// <summary>
        /// Nullable, so null stands apart from every enum value as "no answer recorded".
        /// </summary>
        [DataMember]
        public OverwriteConfirmationResult? OverwriteConfirmationAnswer { get; set; }

        [DataMember]
        public string LocationPath { get; set; }

        [IgnoreDataMember]
        public List<string> CustomNavigationPath { get; set; }

        [IgnoreDataMember]
        // If custom navigation path is used should ignore previously saved location
        public bool IgnoreLocationIfPathPresents { get; set; }

        [DataMember]
        public bool ForceShowProfileAttributes { get; set; }

        [DataMember]
        public string InitialFileName { get; set; }

        [DataMember]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Nullable, so an unset value can be told apart from an explicit true or false.
        /// </summary>
        [DataMember]
        public bool? AddToRecent { get; set; }

        [DataMember]
        public CompareDocumentsData CompareDocumentsData { get; set; }

        [IgnoreDataMember]
        public IList<DocumentTypeFilterItem> SupportedFileTypes { get; set; }

        [IgnoreDataMember]
        public BaseAfterSaveCommand Result { get; set; }

        [IgnoreDataMember]
        public NdDirectoryMetadata InitialMetadata { get; set; }
    }
}
