// The add-ins' client side of the client host's WCF EchoingService (048), as "Add Service Reference" generates it beside
// EchoingServiceClient: one operation for each of its calls, the Task-based twin sharing that operation.
namespace ZentaNor.Client.AddIn.Dal.EchoingService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="EchoingService.IEchoingService")]
    [System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.CloseDocumentCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.DeleteDocumentCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.DeleteVersionCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.SaveAsDocumentCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.SaveDocumentCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.UpdateStampCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.ShowMessageOnSaveFailCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.RunMacroCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.UploadDocumentCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.ShowUnofficialCreatedCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.SavingEventCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.SavedEventCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.SaveModel)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.SaveModelBase)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingUserInfo)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.UserInfo)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.UpdateTitleCommand)),
    System.ServiceModel.ServiceKnownType(typeof(ZentaNor.Client.Common.Contracts.Models.SecuredDocumentLinkInfo))
    ]
    public interface IEchoingService {
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode GetRetainProfileAttributesMode();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode> GetRetainProfileAttributesModeAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetShowCompareDocuments();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetShowCompareDocumentsAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<bool>> RenameDocumentAsync(string id, string originalDocumentName, string newDocumentName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<bool> RenameContainer(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo, string originalName, string newName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<bool>> RenameContainerAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo, string originalName, string newName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId, string attachmentName, string attachmentExtension, string description, string type, System.Nullable<System.DateTime> attachmentCreationDate, ZentaNor.Client.COM.States.EchoingFileState attachmentState);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo> RegisterUniqueDocumentAttachmentAsync(string documentId, string attachmentName, string attachmentExtension, string description, string type, System.Nullable<System.DateTime> attachmentCreationDate, ZentaNor.Client.COM.States.EchoingFileState attachmentState);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void DeleteDocumentAttachment(string documentAttachmentPath);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task DeleteDocumentAttachmentAsync(string documentAttachmentPath);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UploadDocumentAttachment(ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo documentAttachmentEchoInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UploadDocumentAttachmentAsync(ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo documentAttachmentEchoInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo> ReadDocumentAttachmentAsync(string documentAttachmentPath);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateAttachmentState(string documentAttachmentPath, ZentaNor.Client.COM.States.EchoingFileState attachmentState);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateAttachmentStateAsync(string documentAttachmentPath, ZentaNor.Client.COM.States.EchoingFileState attachmentState);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateAttachmentLastUsedDateAsync(string documentAttachmentPath, long attachmentLastUsedDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool Authenticate(System.Uri redirectUri);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> AuthenticateAsync(System.Uri redirectUri);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetRepositories();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRepositoriesAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetCabinets(string parentRepositoryId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetCabinetsAsync(string parentRepositoryId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo GetFreshDocumentEchoInfo(string filePath);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> GetFreshDocumentEchoInfoAsync(string filePath);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ShortCabinetMetadata> GetShortCabinetMetadata(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ShortCabinetMetadata>> GetShortCabinetMetadataAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Client.DTO.NdSecurityTemplate>> GetSecurityTemplates(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Client.DTO.NdSecurityTemplate>>> GetSecurityTemplatesAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate>> GetProfileTemplates(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate>>> GetProfileTemplatesAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> UpdateDocumentState(string userId, string localPath, ZentaNor.Client.COM.States.EchoingFileState state);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo>> UpdateDocumentStateAsync(string userId, string localPath, ZentaNor.Client.COM.States.EchoingFileState state);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<bool> CheckForCabinetWithWorkspaces();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<bool>> CheckForCabinetWithWorkspacesAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<string> GetCurrentUserPrimaryCabinetId();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetCurrentUserPrimaryCabinetIdAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CreateEmailWithDocumentsLinks(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CreateEmailWithDocumentsLinksAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CreateEmailWithDocumentsAttachments(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EmailDocumentAttachmentInfo> documentsInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CreateEmailWithDocumentsAttachmentsAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EmailDocumentAttachmentInfo> documentsInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CreateEmailWithDocumentsAttachmentsAndLinks(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EmailDocumentAttachmentInfo> documentsInfo, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CreateEmailWithDocumentsAttachmentsAndLinksAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EmailDocumentAttachmentInfo> documentsInfo, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.GrantAccessRequestInfo>> GetGrantAccessRequestInfoAsync(string resourceId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.GrantAccessRequestInfo>> GetWorkspaceGrantAccessRequestInfoAsync(string cabinetId, string parentAttributeValue, string childAttributeValue);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateIndependentProcessLocker(string fileName, bool independentProcessLockerState);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateIndependentProcessLockerAsync(string fileName, bool independentProcessLockerState);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation> GetItemInfo(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType storageItemType);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation>> GetItemInfoAsync(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType storageItemType);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> GetStorageItemInfo(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType storageItemType);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetStorageItemInfoAsync(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType storageItemType);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void ForceCloseAttachment(string fileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task ForceCloseAttachmentAsync(string fileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void LogExceptionToSplunk(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.ExceptionInfo exceptionInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task LogExceptionToSplunkAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.ExceptionInfo exceptionInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void LogLocalBackupFileCreated(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.LocalBackupFileCreated content);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task LogLocalBackupFileCreatedAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.LocalBackupFileCreated content);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.OutlookDocumentListPanelVisualParameters GetOutlookDocumentListVisualParameters();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.OutlookDocumentListPanelVisualParameters> GetOutlookDocumentListVisualParametersAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SaveOutlookDocumentListParameters(ZentaNor.Client.Common.Contracts.Models.OutlookDocumentListPanelVisualParameters param);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SaveOutlookDocumentListParametersAsync(ZentaNor.Client.Common.Contracts.Models.OutlookDocumentListPanelVisualParameters param);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        System.Collections.Generic.List<string> GetAllAvailableForOpeningExtensions();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<System.Collections.Generic.List<string>> GetAllAvailableForOpeningExtensionsAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult SetDocumentInfo(string id, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profile, string name, System.Nullable<bool> allowClosed);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> SetDocumentInfoAsync(string id, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profile, string name, System.Nullable<bool> allowClosed);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation> SetContainerInfo(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profile, string name);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation>> SetContainerInfoAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profile, string name);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.DocumentPreviewResponse> GetDocumentPreviewUrl(string id, string version, ZentaNor.Rest.Contracts.Enums.ApiVersion apiVersion, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.DocumentPreviewResponse>> GetDocumentPreviewUrlAsync(string id, string version, ZentaNor.Rest.Contracts.Enums.ApiVersion apiVersion, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.UserInfo> GetUserInfoById(string userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.UserInfo>> GetUserInfoByIdAsync(string userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetPreserveAttachmentMarkup();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetPreserveAttachmentMarkupAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.DefaultCabinetTemplate>>> GetDefaultTemplateAsync(string cabinetId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetWordAllowBackgroundSaving();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetWordAllowBackgroundSavingAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void RespondEmail(ZentaNor.Client.Common.Contracts.Models.DocumentInfo email, ZentaNor.Client.Common.Contracts.Infrastructure.EmailResponseType responseType);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task RespondEmailAsync(ZentaNor.Client.Common.Contracts.Models.DocumentInfo email, ZentaNor.Client.Common.Contracts.Infrastructure.EmailResponseType responseType);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult Lock(string id, string comment);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> LockAsync(string id, string comment);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult Unlock(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> UnlockAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.LockInfoModel> GetDocumentLockStatus(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.LockInfoModel>> GetDocumentLockStatusAsync(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<string> GetDocumentCabinetId(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetDocumentCabinetIdAsync(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<string> GetDocumentRepositoryId(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetDocumentRepositoryIdAsync(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.Search.SubContainersSearchInfo> GetSubContainersSearchInfo(string containerId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.Search.SubContainersSearchInfo>> GetSubContainersSearchInfoAsync(string containerId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetInfo> GetItemCabinet(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetInfo>> GetItemCabinetAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void LogTimeBenchmarkForAction(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.TimeBenchmarkContent content);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task LogTimeBenchmarkForActionAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.TimeBenchmarkContent content);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.NdDocumentEchoInfo GetNdDocumentInfo(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.NdDocumentEchoInfo> GetNdDocumentInfoAsync(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void LogAddinLoadTime(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.AddinLoadTimeContent content);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task LogAddinLoadTimeAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.AddinLoadTimeContent content);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void LogEmailAttachmentSavingInfo(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.EmailManagement.AttachMatch.SplunkModels.AttachMatchEventContent attachMatchEventContent);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task LogEmailAttachmentSavingInfoAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.EmailManagement.AttachMatch.SplunkModels.AttachMatchEventContent attachMatchEventContent);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult> CheckRule(ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription envelopeId, ZentaNor.Rest.Contracts.Enums.V2.DlpRules rule, string repositoryId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult>> CheckRuleAsync(ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription envelopeId, ZentaNor.Rest.Contracts.Enums.V2.DlpRules rule, string repositoryId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.BulkDlpRuleCheckResult> BulkCheckRule(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription> envelopeIds, ZentaNor.Rest.Contracts.Enums.V2.DlpRules rule, string repositoryId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.BulkDlpRuleCheckResult>> BulkCheckRuleAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription> envelopeIds, ZentaNor.Rest.Contracts.Enums.V2.DlpRules rule, string repositoryId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult> CheckRulesOffline(ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription envelopeId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.DlpRules> rules);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult>> CheckRulesOfflineAsync(ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription envelopeId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.DlpRules> rules);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool IsMipEnabled(string repositoryId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> IsMipEnabledAsync(string repositoryId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentContainer>> GetDocumenContainers(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentContainer>>> GetDocumenContainersAsync(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Enums.ConnectionToZentaNorState GetConnectionToZentaNorState();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Enums.ConnectionToZentaNorState> GetConnectionToZentaNorStateAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.UserGroup>> GetCabinetUserGroups(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.UserGroup>>> GetCabinetUserGroupsAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.UserGroupRights>>> GetCabinetDefaultUserGroupsAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Client.DTO.NdUserInfo>> GetUserGroupMembers(string userGroupId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Client.DTO.NdUserInfo>>> GetUserGroupMembersAsync(string userGroupId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ItemPermissionsInfo> GetDefaultACL(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType itemType, ZentaNor.Client.Common.Contracts.Models.CabinetInfo cabinetInfo, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.ProfileValue> profileAttributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ItemPermissionsInfo>> GetDefaultACLAsync(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType itemType, ZentaNor.Client.Common.Contracts.Models.CabinetInfo cabinetInfo, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.ProfileValue> profileAttributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void RegisterDocumentEmailCopyAction(string documentId, System.Nullable<int> documentVersion, string historyAction);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task RegisterDocumentEmailCopyActionAsync(string documentId, System.Nullable<int> documentVersion, string historyAction);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void RegisterDocumentEmailLinkAction(string documentId, string historyAction);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task RegisterDocumentEmailLinkActionAsync(string documentId, string historyAction);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentVersionShortInfo>> GetTopProcessedVersionsInfoAsync(int count);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetCollaborationSpaces(string cabinetId, int count, string skipToken, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetCollaborationSpacesAsync(string cabinetId, int count, string skipToken, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetCabinetOpenState(string cabinetId, ZentaNor.Client.Common.Contracts.Models.StorageItemType itemType);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetCabinetOpenStateAsync(string cabinetId, ZentaNor.Client.Common.Contracts.Models.StorageItemType itemType);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateCabinetOpenState(string cabinetId, bool state);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateCabinetOpenStateAsync(string cabinetId, bool state);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetSecurityTemplatesVisibilitySetting();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetSecurityTemplatesVisibilitySettingAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool ShowLogin(System.Nullable<nint> parentWindowHandle, bool showConfirmation, bool bypassOfflineMode);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> ShowLoginAsync(System.Nullable<nint> parentWindowHandle, bool showConfirmation, bool bypassOfflineMode);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo> UploadFile(string filePath, string documentName, ZentaNor.Client.Common.Contracts.Models.StorageItemInfo filingContainer, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> attributes, ZentaNor.Client.Common.Contracts.Models.EmailMetadata emailMetadata, System.Nullable<System.DateTime> emailSentDate, bool waitForFileCopyingToEchoFolder, bool deleteFileAfterCopyingToEchoFolder);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo>> UploadFileAsync(string filePath, string documentName, ZentaNor.Client.Common.Contracts.Models.StorageItemInfo filingContainer, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> attributes, ZentaNor.Client.Common.Contracts.Models.EmailMetadata emailMetadata, System.Nullable<System.DateTime> emailSentDate, bool waitForFileCopyingToEchoFolder, bool deleteFileAfterCopyingToEchoFolder);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult LinkDocuments(string documentId, System.Collections.Generic.List<string> documentsForLinking);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> LinkDocumentsAsync(string documentId, System.Collections.Generic.List<string> documentsForLinking);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.ContainerPermission> GetUserPermission(string containerId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.ContainerPermission>> GetUserPermissionAsync(string containerId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string GetVersionLabel(string documentId, int versionNumber, string userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> GetVersionLabelAsync(string documentId, int versionNumber, string userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<string> GetDocumentServiceRegion(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetDocumentServiceRegionAsync(string documentId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.FlexStoreLocationInfo>>> GetFlexStoreLocationsAsync(string repositoryId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        System.Nullable<ZentaNor.Client.Common.Contracts.Enums.EmailSelectedSaveTypes> GetOutlookQuickSelectionRule();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<System.Nullable<ZentaNor.Client.Common.Contracts.Enums.EmailSelectedSaveTypes>> GetOutlookQuickSelectionRuleAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        int GetOutlookEmailUploadLimit();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<int> GetOutlookEmailUploadLimitAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Enums.RegionStates GetOutlookNavigationPaneRegionState();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Enums.RegionStates> GetOutlookNavigationPaneRegionStateAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Client.DTO.NdUserInfo GetUserInfoByToken(string accessToken);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Client.DTO.NdUserInfo> GetUserInfoByTokenAsync(string accessToken);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool AuthenticateWithPkce(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> AuthenticateWithPkceAsync(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.SecuredLinkModel> GetSecuredLink(string documentId, string password, System.Nullable<System.DateTime> expirationDate, System.Nullable<bool> download, System.Nullable<int> version, System.Nullable<bool> @lock, System.Nullable<bool> notifyMe);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.SecuredLinkModel>> GetSecuredLinkAsync(string documentId, string password, System.Nullable<System.DateTime> expirationDate, System.Nullable<bool> download, System.Nullable<int> version, System.Nullable<bool> @lock, System.Nullable<bool> notifyMe);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CreateEmailWithDocumentsLinksExtended(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject, System.Collections.Generic.List<string> recipients, string text, bool allowDownloadForSecuredLinks, System.Nullable<System.DateTime> expirationDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CreateEmailWithDocumentsLinksExtendedAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject, System.Collections.Generic.List<string> recipients, string text, bool allowDownloadForSecuredLinks, System.Nullable<System.DateTime> expirationDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string GetCurrentUserName();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> GetCurrentUserNameAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CreateEmailWithDownloadedDocument(string tempFilePath, ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo echoInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CreateEmailWithDownloadedDocumentAsync(string tempFilePath, ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo echoInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool IsIntegrationDisabled(bool bypassOfflineMode);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> IsIntegrationDisabledAsync(bool bypassOfflineMode);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool IsOfflineMode();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> IsOfflineModeAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SwitchOfflineMode(bool isOffline);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SwitchOfflineModeAsync(bool isOffline);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool CheckNdLocationColumnAddedToFolder(string folderId, string viewName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> CheckNdLocationColumnAddedToFolderAsync(string folderId, string viewName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateNdLocationColumnInfo(string folderId, string viewName, bool hasBeenAdded);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateNdLocationColumnInfoAsync(string folderId, string viewName, bool hasBeenAdded);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse ObtainAccessToken(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData, string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse> ObtainAccessTokenAsync(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData, string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetDeliverSecuredLinkEnabled();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetDeliverSecuredLinkEnabledAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetDeDupeEML();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetDeDupeEMLAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetSaveEmailBodiesWithRdo();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetSaveEmailBodiesWithRdoAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> GetContainerInfo(string id, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetContainerInfoAsync(string id, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetConvertToMht();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetConvertToMhtAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string GetCompareDialogExtendedExtensions();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> GetCompareDialogExtendedExtensionsAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetFileSMIMEDecrypted();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetFileSMIMEDecryptedAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        System.Collections.Generic.List<string> GetIdsOfEmailsToSave();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<System.Collections.Generic.List<string>> GetIdsOfEmailsToSaveAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<string>> GetUserGroups();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<string>>> GetUserGroupsAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CopyDocumentIdToClipboard(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CopyDocumentIdToClipboardAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CopyContainerIdToClipboard(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CopyContainerIdToClipboardAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CopyContainerLinkToClipboard(string containerId, ZentaNor.Client.Common.Contracts.Models.StorageItemType containerType);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CopyContainerLinkToClipboardAsync(string containerId, ZentaNor.Client.Common.Contracts.Models.StorageItemType containerType);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string GetContainerLink(string containerId, ZentaNor.Client.Common.Contracts.Models.StorageItemType containerType);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> GetContainerLinkAsync(string containerId, ZentaNor.Client.Common.Contracts.Models.StorageItemType containerType);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CopyMultipleDocumentsIdsToClipboard(string ids);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CopyMultipleDocumentsIdsToClipboardAsync(string ids);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CopyDocumentLinkToClipboard(string envelopeId, System.Nullable<int> version);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CopyDocumentLinkToClipboardAsync(string envelopeId, System.Nullable<int> version);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CopyGroupLinkToClopboard(System.Collections.Generic.List<string> documentIds);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CopyGroupLinkToClopboardAsync(System.Collections.Generic.List<string> documentIds);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.NdPathItem>> GetItemPath(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.NdPathItem>>> GetItemPathAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string CreateUniqueBackupFileForUser(string userId, string fileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> CreateUniqueBackupFileForUserAsync(string userId, string fileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string CreateUniqueBackupFileForCurrentUser(string fileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> CreateUniqueBackupFileForCurrentUserAsync(string fileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void StartClearBackupFolderTimer();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task StartClearBackupFolderTimerAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetDontShowStampConflictDialog();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetDontShowStampConflictDialogAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SetDontShowStampConflictDialog(bool value);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SetDontShowStampConflictDialogAsync(bool value);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        System.Nullable<ZentaNor.Client.Common.Contracts.Models.OnConflictBehavior> GetOnConflictDefaultBehavior();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<System.Nullable<ZentaNor.Client.Common.Contracts.Models.OnConflictBehavior>> GetOnConflictDefaultBehaviorAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SetConflictDefaultBehavior(System.Nullable<ZentaNor.Client.Common.Contracts.Models.OnConflictBehavior> defaultBehavior);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SetConflictDefaultBehaviorAsync(System.Nullable<ZentaNor.Client.Common.Contracts.Models.OnConflictBehavior> defaultBehavior);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetHomeContent(string documentTypeFilter);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>>> GetHomeContentAsync(string documentTypeFilter);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentlyAccessedDocuments(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetRecentlyAccessedDocumentsAsync(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentlyOpenedDocuments(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetRecentlyOpenedDocumentsAsync(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentlyEditedDocuments(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetRecentlyEditedDocumentsAsync(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentlyAddedDocuments(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetRecentlyAddedDocumentsAsync(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetRecentWorkspaces(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentWorkspacesAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetFavoriteWorkspacesAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetDirectories(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo parentDirectory);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetDirectoriesAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo parentDirectory);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> Search(ZentaNor.Client.Common.Contracts.Models.SearchRequest searchRequest, bool foldersOnly, string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> SearchAsync(ZentaNor.Client.Common.Contracts.Models.SearchRequest searchRequest, bool foldersOnly, string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentResult> ObtainDocument(ZentaNor.Client.Common.Contracts.Models.StorageItemVersionInfo info, ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentMode mode, ZentaNor.Client.Common.Contracts.Models.Splunk.ObtainProcessInitializedPlace obtainProcessInitializedPlace, bool isObtainingFormIndependentProcess);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentResult>> ObtainDocumentAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemVersionInfo info, ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentMode mode, ZentaNor.Client.Common.Contracts.Models.Splunk.ObtainProcessInitializedPlace obtainProcessInitializedPlace, bool isObtainingFormIndependentProcess);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentResult> ObtainDocumentAttachment(ZentaNor.Client.Common.Contracts.Models.StorageItemAttacmentInfo info);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentResult>> ObtainDocumentAttachmentAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemAttacmentInfo info);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo> GetDocumentInfo(string id, System.Nullable<int> versionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes, bool isVersionSpecific, bool checkDocumentOrVersionIsDeleted);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo>> GetDocumentInfoAsync(string id, System.Nullable<int> versionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes, bool isVersionSpecific, bool checkDocumentOrVersionIsDeleted);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.LocationsTree> GetDocumentLocationsTree(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.LocationsTree>> GetDocumentLocationsTreeAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, bool clearCache);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionInformation>> GetVersionInfoAsync(string documentId, int versionNumber, bool clearCache);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> CreateMessage(bool isCabinetDestination, string directoryId, ZentaNor.Client.Common.Contracts.Models.DocumentInfo documentInfo, ZentaNor.Client.Common.Contracts.Models.EmailMetadata messageInfo, System.Nullable<System.DateTime> modified, System.Nullable<bool> allowClosedAttributes, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo>> CreateMessageAsync(bool isCabinetDestination, string directoryId, ZentaNor.Client.Common.Contracts.Models.DocumentInfo documentInfo, ZentaNor.Client.Common.Contracts.Models.EmailMetadata messageInfo, System.Nullable<System.DateTime> modified, System.Nullable<bool> allowClosedAttributes, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> CreateDocumentForOutlookAttachment(bool isCabinetDestination, string directoryId, ZentaNor.Client.Common.Contracts.Models.DocumentInfo documentInfo, System.Nullable<bool> allowClosedAttributes, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo>> CreateDocumentForOutlookAttachmentAsync(bool isCabinetDestination, string directoryId, ZentaNor.Client.Common.Contracts.Models.DocumentInfo documentInfo, System.Nullable<bool> allowClosedAttributes, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DuplicationSearchResult> SearchDuplicates(string cabinetId, ZentaNor.Client.Common.Contracts.Models.StorageItemType directoryType, string directoryId, string parentWorkspaceId, ZentaNor.Client.Common.Contracts.Models.EmailDuplicateSearchData emailDuplicateSearchData, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profileAttributes, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DuplicationSearchResult>> SearchDuplicatesAsync(string cabinetId, ZentaNor.Client.Common.Contracts.Models.StorageItemType directoryType, string directoryId, string parentWorkspaceId, ZentaNor.Client.Common.Contracts.Models.EmailDuplicateSearchData emailDuplicateSearchData, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profileAttributes, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult DeleteEmailShell(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> DeleteEmailShellAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult DeleteDocument(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> DeleteDocumentAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult DeleteDocumentVersion(string id, int documentVersion, string localFileName, System.Nullable<int> previousOfficialVersion);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> DeleteDocumentVersionAsync(string id, int documentVersion, string localFileName, System.Nullable<int> previousOfficialVersion);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SaveDocument(ZentaNor.Client.Common.Contracts.Models.SaveDocumentParameters parameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SaveDocumentAsync(ZentaNor.Client.Common.Contracts.Models.SaveDocumentParameters parameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata> GetProfileAttributes(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model, bool loadDefaultings);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata>> GetProfileAttributesAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model, bool loadDefaultings);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata> GetEmailProfileAttributes(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model, bool loadDefaultings);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata>> GetEmailProfileAttributesAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model, bool loadDefaultings);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetInfo> GetCabinetInfo(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetInfo>> GetCabinetInfoAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetMetadata> GetCabinetMetadata(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetMetadata>> GetCabinetMetadataAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, int lookupCount, System.Nullable<ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType> orderBy, bool includeClosedItems, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LookupItem>>> GetLookupsAsync(string repositoryId, int attributeId, string parentAttributeValue, string filter, int lookupCount, System.Nullable<ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType> orderBy, bool includeClosedItems, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LookupItem>> GetLookupsByPage(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, System.Nullable<ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType> orderBy, bool includeClosedItems, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LookupItem>>> GetLookupsByPageAsync(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, System.Nullable<ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType> orderBy, bool includeClosedItems, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.LookupItem>> GetLookupItemAsync(string repositoryId, int attributeId, string parentAttributeValue, string value);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult SetMyDefaultSortScope(bool useSortByKey);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> SetMyDefaultSortScopeAsync(bool useSortByKey);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<bool> IsDefaultSortByKey();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<bool>> IsDefaultSortByKeyAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> AddWorkspaceToFavoritesAsync(string cabinetId, string parentAttributeValue, string childAttributeValue);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> AddWorkspaceToRecentAsync(string cabinetId, string workspaceId, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> AddWorkspaceToRecentByProfileAsync(string cabinetId, string parentAttributeValue, string childAttributeValue, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string GetHostName();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> GetHostNameAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo GetDocumentEchoInfo(string fullFileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> GetDocumentEchoInfoAsync(string fullFileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo GetDocumentEchoInfoByIdAndVersion(string documentId, int versionNumber);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> GetDocumentEchoInfoByIdAndVersionAsync(string documentId, int versionNumber);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo ReadByLocalFileName(string filePath);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> ReadByLocalFileNameAsync(string filePath);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool IsAuthenticationEnabled();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> IsAuthenticationEnabledAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void DisableAuthentication();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task DisableAuthenticationAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.AuthenticationConfiguration GetAuthenticationConfiguration(string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.AuthenticationConfiguration> GetAuthenticationConfigurationAsync(string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool ProcessSaveAccessToken(System.Uri redirectUri);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> ProcessSaveAccessTokenAsync(System.Uri redirectUri);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void ProcessSaveAccessTokenFor3dParty(System.Uri redirectUri, string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task ProcessSaveAccessTokenFor3dPartyAsync(System.Uri redirectUri, string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool ProcessSavePkceAccessToken(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> ProcessSavePkceAccessTokenAsync(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void ProcessSaveTokenFor3dParty(ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse ndTokens, string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task ProcessSaveTokenFor3dPartyAsync(ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse ndTokens, string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string GetAuthenticatedUserName();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> GetAuthenticatedUserNameAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.StampLocation GetStampLocation();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.StampLocation> GetStampLocationAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SaveConflictedStampLocation(string fullFileName, ZentaNor.Client.Common.Contracts.Models.StampLocation conflictedStampLocation);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SaveConflictedStampLocationAsync(string fullFileName, ZentaNor.Client.Common.Contracts.Models.StampLocation conflictedStampLocation);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand> Save(ZentaNor.Client.Common.Contracts.Models.SaveModel saveModel);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand>> SaveAsync(ZentaNor.Client.Common.Contracts.Models.SaveModel saveModel);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult UpdateDocumentPermissions(string envelopeId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions, System.Nullable<bool> freezeAcl);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> UpdateDocumentPermissionsAsync(string envelopeId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions, System.Nullable<bool> freezeAcl);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult UpdateContainerPermissions(string cabinetId, string containerId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> UpdateContainerPermissionsAsync(string cabinetId, string containerId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand> SaveContent(ZentaNor.Client.Common.Contracts.Models.SaveModel model);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand>> SaveContentAsync(ZentaNor.Client.Common.Contracts.Models.SaveModel model);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        System.Tuple<string, bool> SearchDocumentsByIdentifiersUrl(System.Collections.Generic.List<string> identifiers);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<System.Tuple<string, bool>> SearchDocumentsByIdentifiersUrlAsync(System.Collections.Generic.List<string> identifiers);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata> GetMetadata(string cabinet, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentAttribute> attributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata>> GetMetadataAsync(string cabinet, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentAttribute> attributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetQueryContent(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetQueryContentAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionList> GetVersionsList(string id, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionList>> GetVersionsListAsync(string id, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat> SetOfficialVersion(string id, int version);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat>> SetOfficialVersionAsync(string id, int version);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat>> UpdateVersionInfoAsync(string documentId, int versionNumber, string description, string versionName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo> Promote(string id, int latestVersionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo>> PromoteAsync(string id, int latestVersionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo> Demote(string id, int latestVersionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo>> DemoteAsync(string id, int latestVersionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool IsFileExistsInDatabase(string fullFileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> IsFileExistsInDatabaseAsync(string fullFileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateRecentLocation(ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo item, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateRecentLocationAsync(ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo item, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>> GetRecentLocations();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>>> GetRecentLocationsAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>>> GetSuggestiveRecentLocationsForEmailAddressAsync(string emailAddress);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate>> GetLocationRetainedAttributesAsync(string emailAddress, string locationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttributeValue> workspaceAttributes, string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>> GetLastSuggestedWorkspaceAsync(string emailAddress, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttributeValue> workspaceAttributes, string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateSuggestiveRecentLocation(ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateSuggestiveRecentLocationAsync(ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void DeleteSuggestedRecentLocation(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task DeleteSuggestedRecentLocationAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SaveRecentProfileTemplate(ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate profileTemplate, string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SaveRecentProfileTemplateAsync(ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate profileTemplate, string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate GetRecentProfileTemplate(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate> GetRecentProfileTemplateAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateWriteTimeTicks(string localFileName, long writeTicks);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateWriteTimeTicksAsync(string localFileName, long writeTicks);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateAccessedTimeTicks(string localFileName, long accessedTicks);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateAccessedTimeTicksAsync(string localFileName, long accessedTicks);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SaveDialogViewProperties(string viewTypeName, ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters dialogVisualParameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SaveDialogViewPropertiesAsync(string viewTypeName, ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters dialogVisualParameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters LoadDialogViewProperties(string viewTypeName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters> LoadDialogViewPropertiesAsync(string viewTypeName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string GetBackupFolder();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> GetBackupFolderAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string GetAttachmentsFolder();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> GetAttachmentsFolderAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void ProcessDocumentClosure(string fileName, bool doUpload, bool raiseEvent, bool resetIndependentProcessLocker, bool forceDeleteFileAfterClosing, bool deleteIfUploadFailed, System.Nullable<int> previousOfficialVersion, bool setOfficialOnUpload, bool tryToWaitForFileUnlockingOnUpload);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task ProcessDocumentClosureAsync(string fileName, bool doUpload, bool raiseEvent, bool resetIndependentProcessLocker, bool forceDeleteFileAfterClosing, bool deleteIfUploadFailed, System.Nullable<int> previousOfficialVersion, bool setOfficialOnUpload, bool tryToWaitForFileUnlockingOnUpload);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.DocumentAttachment>> GetAttachments(string id, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.DocumentAttachment>>> GetAttachmentsAsync(string id, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void OpenDocument(ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest request);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task OpenDocumentAsync(ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest request);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void OpenDocuments(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest> requests);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task OpenDocumentsAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest> requests);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void OpenReadOnlyAttachments(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest> attachmentRequests);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task OpenReadOnlyAttachmentsAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest> attachmentRequests);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters>> LoadAdvancedSearchPropertiesAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SaveAdvancedSearchProperties(string cabinetId, ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters advancedSearchParameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SaveAdvancedSearchPropertiesAsync(string cabinetId, ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters advancedSearchParameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SetDefaultNavigationLocation(string navigationLocation);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SetDefaultNavigationLocationAsync(string navigationLocation);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<string> GetDefaultNavigationLocation();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetDefaultNavigationLocationAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdCabinetSettings> GetCabinetSettings(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdCabinetSettings>> GetCabinetSettingsAsync(string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string CreateUniqueAttachmentByNameAndSource(ZentaNor.Client.Common.Contracts.Models.CreateUniqueAttachmentRequest request);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> CreateUniqueAttachmentByNameAndSourceAsync(ZentaNor.Client.Common.Contracts.Models.CreateUniqueAttachmentRequest request);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<string> GetCurrentUserId();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetCurrentUserIdAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.MembershipModel> GetMembership(string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.MembershipModel>> GetMembershipAsync(string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission>> GetItemPermissions(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission>>> GetItemPermissionsAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void CancelOperation(string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task CancelOperationAsync(string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.NavigationSettings GetNavigationSettings();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.NavigationSettings> GetNavigationSettingsAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void UpdateWorkspacesDefaultView(ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes workspaceViewType);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task UpdateWorkspacesDefaultViewAsync(ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes workspaceViewType);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetWorkspaceContent(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes viewType, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetWorkspaceContentAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes viewType, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> CreateFolder(string folderName, ZentaNor.Client.Common.Contracts.Models.StorageItemInfo locationInfo, string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> CreateFolderAsync(string folderName, ZentaNor.Client.Common.Contracts.Models.StorageItemInfo locationInfo, string cabinetId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.UserInfo GetAuthenticatedUserInfo();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.UserInfo> GetAuthenticatedUserInfoAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Client.DTO.NdUserInfo GetUserInfo(System.Uri redirectUri, string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Client.DTO.NdUserInfo> GetUserInfoAsync(System.Uri redirectUri, string clientId, string clientSecret);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string TryBuildWorkspaceNavigationPath(ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata metaData);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> TryBuildWorkspaceNavigationPathAsync(ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata metaData);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult SetDocumentProfile(string id, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> attributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> SetDocumentProfileAsync(string id, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> attributes);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> CreateDocumentCopy(ZentaNor.Client.Common.Contracts.Models.CopyDocumentRequestData copyDocumentRequestData);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> CreateDocumentCopyAsync(ZentaNor.Client.Common.Contracts.Models.CopyDocumentRequestData copyDocumentRequestData);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task TryRunProcessDocumentClosureForCopiedDocumentAsync(string originalFileName, string copyFileName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void SaveEmailLocationsMetadata(string emailId, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LocationModel> locationsMetadata, bool treatAsOutgoing);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task SaveEmailLocationsMetadataAsync(string emailId, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LocationModel> locationsMetadata, bool treatAsOutgoing);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Client.Common.Contracts.Models.ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.ObtainEmailLocationsResult> GetEmailLocationsMetadataAsync(string emailId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void DeleteEmailLocationsMetadata(string emailId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task DeleteEmailLocationsMetadataAsync(string emailId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetPromptFileEmails();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetPromptFileEmailsAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetDeleteEmailsFromOutlook();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetDeleteEmailsFromOutlookAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        void ShowUploadError(ZentaNor.Client.Common.Contracts.Models.UploadErrorModel uploadErrorModel);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task ShowUploadErrorAsync(ZentaNor.Client.Common.Contracts.Models.UploadErrorModel uploadErrorModel);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        int GetMaxAllowedAttachmentNameLength();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<int> GetMaxAllowedAttachmentNameLengthAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.CustomProfileColumnInfo>> GetColumnsSettingForView(ZentaNor.Client.Common.Contracts.Models.CustomColumnsViewType customColumnsViewType, ZentaNor.Client.Common.Contracts.Models.VersionCustomColumnType versionCustomColumnType, bool includePathColumn);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.CustomProfileColumnInfo>>> GetColumnsSettingForViewAsync(ZentaNor.Client.Common.Contracts.Models.CustomColumnsViewType customColumnsViewType, ZentaNor.Client.Common.Contracts.Models.VersionCustomColumnType versionCustomColumnType, bool includePathColumn);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.CustomProfileColumnInfo> GetDefaultColumnsForView(ZentaNor.Client.Common.Contracts.Models.CustomColumnsViewType customColumnsViewType, ZentaNor.Client.Common.Contracts.Models.VersionCustomColumnType versionCustomColumnType, bool includePathColumn);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.CustomProfileColumnInfo>> GetDefaultColumnsForViewAsync(ZentaNor.Client.Common.Contracts.Models.CustomColumnsViewType customColumnsViewType, ZentaNor.Client.Common.Contracts.Models.VersionCustomColumnType versionCustomColumnType, bool includePathColumn);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string CreateUniqueFolderInAttachmentsFolder();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> CreateUniqueFolderInAttachmentsFolderAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        string CreateZipArchive(System.Collections.Generic.List<string> files, string archiveName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<string> CreateZipArchiveAsync(System.Collections.Generic.List<string> files, string archiveName);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetShowExtOutlookFeatures();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetShowExtOutlookFeaturesAsync();
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault))]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault))]
        bool GetAllowFolderViewUpdate();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> GetAllowFolderViewUpdateAsync();
    }
}
