namespace ZentaNor.Client.AddIn.Dal.EchoingService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class EchoingServiceClient : System.ServiceModel.ClientBase<IEchoingService>, IEchoingService {
        
        public EchoingServiceClient() {
        }
        
        public EchoingServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public EchoingServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EchoingServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EchoingServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode GetRetainProfileAttributesMode() {
            return base.Channel.GetRetainProfileAttributesMode();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode> GetRetainProfileAttributesModeAsync() {
            return base.Channel.GetRetainProfileAttributesModeAsync();
        }
        
        public bool GetShowCompareDocuments() {
            return base.Channel.GetShowCompareDocuments();
        }
        
        public System.Threading.Tasks.Task<bool> GetShowCompareDocumentsAsync() {
            return base.Channel.GetShowCompareDocumentsAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName) {
            return base.Channel.RenameDocument(id, originalDocumentName, newDocumentName);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<bool>> RenameDocumentAsync(string id, string originalDocumentName, string newDocumentName) {
            return base.Channel.RenameDocumentAsync(id, originalDocumentName, newDocumentName);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<bool> RenameContainer(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo, string originalName, string newName) {
            return base.Channel.RenameContainer(itemInfo, originalName, newName);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<bool>> RenameContainerAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo, string originalName, string newName) {
            return base.Channel.RenameContainerAsync(itemInfo, originalName, newName);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId, string attachmentName, string attachmentExtension, string description, string type, System.Nullable<System.DateTime> attachmentCreationDate, ZentaNor.Client.COM.States.EchoingFileState attachmentState) {
            return base.Channel.RegisterUniqueDocumentAttachment(documentId, attachmentName, attachmentExtension, description, type, attachmentCreationDate, attachmentState);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo> RegisterUniqueDocumentAttachmentAsync(string documentId, string attachmentName, string attachmentExtension, string description, string type, System.Nullable<System.DateTime> attachmentCreationDate, ZentaNor.Client.COM.States.EchoingFileState attachmentState) {
            return base.Channel.RegisterUniqueDocumentAttachmentAsync(documentId, attachmentName, attachmentExtension, description, type, attachmentCreationDate, attachmentState);
        }
        
        public void DeleteDocumentAttachment(string documentAttachmentPath) {
            base.Channel.DeleteDocumentAttachment(documentAttachmentPath);
        }
        
        public System.Threading.Tasks.Task DeleteDocumentAttachmentAsync(string documentAttachmentPath) {
            return base.Channel.DeleteDocumentAttachmentAsync(documentAttachmentPath);
        }
        
        public void UploadDocumentAttachment(ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo documentAttachmentEchoInfo) {
            base.Channel.UploadDocumentAttachment(documentAttachmentEchoInfo);
        }
        
        public System.Threading.Tasks.Task UploadDocumentAttachmentAsync(ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo documentAttachmentEchoInfo) {
            return base.Channel.UploadDocumentAttachmentAsync(documentAttachmentEchoInfo);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath) {
            return base.Channel.ReadDocumentAttachment(documentAttachmentPath);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentAttachmentEchoInfo> ReadDocumentAttachmentAsync(string documentAttachmentPath) {
            return base.Channel.ReadDocumentAttachmentAsync(documentAttachmentPath);
        }
        
        public void UpdateAttachmentState(string documentAttachmentPath, ZentaNor.Client.COM.States.EchoingFileState attachmentState) {
            base.Channel.UpdateAttachmentState(documentAttachmentPath, attachmentState);
        }
        
        public System.Threading.Tasks.Task UpdateAttachmentStateAsync(string documentAttachmentPath, ZentaNor.Client.COM.States.EchoingFileState attachmentState) {
            return base.Channel.UpdateAttachmentStateAsync(documentAttachmentPath, attachmentState);
        }
        
        public void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate) {
            base.Channel.UpdateAttachmentLastUsedDate(documentAttachmentPath, attachmentLastUsedDate);
        }
        
        public System.Threading.Tasks.Task UpdateAttachmentLastUsedDateAsync(string documentAttachmentPath, long attachmentLastUsedDate) {
            return base.Channel.UpdateAttachmentLastUsedDateAsync(documentAttachmentPath, attachmentLastUsedDate);
        }
        
        public bool Authenticate(System.Uri redirectUri) {
            return base.Channel.Authenticate(redirectUri);
        }
        
        public System.Threading.Tasks.Task<bool> AuthenticateAsync(System.Uri redirectUri) {
            return base.Channel.AuthenticateAsync(redirectUri);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetRepositories() {
            return base.Channel.GetRepositories();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRepositoriesAsync() {
            return base.Channel.GetRepositoriesAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetCabinets(string parentRepositoryId) {
            return base.Channel.GetCabinets(parentRepositoryId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetCabinetsAsync(string parentRepositoryId) {
            return base.Channel.GetCabinetsAsync(parentRepositoryId);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo GetFreshDocumentEchoInfo(string filePath) {
            return base.Channel.GetFreshDocumentEchoInfo(filePath);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> GetFreshDocumentEchoInfoAsync(string filePath) {
            return base.Channel.GetFreshDocumentEchoInfoAsync(filePath);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ShortCabinetMetadata> GetShortCabinetMetadata(string cabinetId) {
            return base.Channel.GetShortCabinetMetadata(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ShortCabinetMetadata>> GetShortCabinetMetadataAsync(string cabinetId) {
            return base.Channel.GetShortCabinetMetadataAsync(cabinetId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Client.DTO.NdSecurityTemplate>> GetSecurityTemplates(string cabinetId) {
            return base.Channel.GetSecurityTemplates(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Client.DTO.NdSecurityTemplate>>> GetSecurityTemplatesAsync(string cabinetId) {
            return base.Channel.GetSecurityTemplatesAsync(cabinetId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate>> GetProfileTemplates(string cabinetId) {
            return base.Channel.GetProfileTemplates(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate>>> GetProfileTemplatesAsync(string cabinetId) {
            return base.Channel.GetProfileTemplatesAsync(cabinetId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> UpdateDocumentState(string userId, string localPath, ZentaNor.Client.COM.States.EchoingFileState state) {
            return base.Channel.UpdateDocumentState(userId, localPath, state);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo>> UpdateDocumentStateAsync(string userId, string localPath, ZentaNor.Client.COM.States.EchoingFileState state) {
            return base.Channel.UpdateDocumentStateAsync(userId, localPath, state);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<bool> CheckForCabinetWithWorkspaces() {
            return base.Channel.CheckForCabinetWithWorkspaces();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<bool>> CheckForCabinetWithWorkspacesAsync() {
            return base.Channel.CheckForCabinetWithWorkspacesAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<string> GetCurrentUserPrimaryCabinetId() {
            return base.Channel.GetCurrentUserPrimaryCabinetId();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetCurrentUserPrimaryCabinetIdAsync() {
            return base.Channel.GetCurrentUserPrimaryCabinetIdAsync();
        }
        
        public void CreateEmailWithDocumentsLinks(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo) {
            base.Channel.CreateEmailWithDocumentsLinks(documentLinksInfo);
        }
        
        public System.Threading.Tasks.Task CreateEmailWithDocumentsLinksAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo) {
            return base.Channel.CreateEmailWithDocumentsLinksAsync(documentLinksInfo);
        }
        
        public void CreateEmailWithDocumentsAttachments(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EmailDocumentAttachmentInfo> documentsInfo) {
            base.Channel.CreateEmailWithDocumentsAttachments(documentsInfo);
        }
        
        public System.Threading.Tasks.Task CreateEmailWithDocumentsAttachmentsAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EmailDocumentAttachmentInfo> documentsInfo) {
            return base.Channel.CreateEmailWithDocumentsAttachmentsAsync(documentsInfo);
        }
        
        public void CreateEmailWithDocumentsAttachmentsAndLinks(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EmailDocumentAttachmentInfo> documentsInfo, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo) {
            base.Channel.CreateEmailWithDocumentsAttachmentsAndLinks(documentsInfo, documentLinksInfo);
        }
        
        public System.Threading.Tasks.Task CreateEmailWithDocumentsAttachmentsAndLinksAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EmailDocumentAttachmentInfo> documentsInfo, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo) {
            return base.Channel.CreateEmailWithDocumentsAttachmentsAndLinksAsync(documentsInfo, documentLinksInfo);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId) {
            return base.Channel.GetGrantAccessRequestInfo(resourceId, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.GrantAccessRequestInfo>> GetGrantAccessRequestInfoAsync(string resourceId, string operationId) {
            return base.Channel.GetGrantAccessRequestInfoAsync(resourceId, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue) {
            return base.Channel.GetWorkspaceGrantAccessRequestInfo(cabinetId, parentAttributeValue, childAttributeValue);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.GrantAccessRequestInfo>> GetWorkspaceGrantAccessRequestInfoAsync(string cabinetId, string parentAttributeValue, string childAttributeValue) {
            return base.Channel.GetWorkspaceGrantAccessRequestInfoAsync(cabinetId, parentAttributeValue, childAttributeValue);
        }
        
        public void UpdateIndependentProcessLocker(string fileName, bool independentProcessLockerState) {
            base.Channel.UpdateIndependentProcessLocker(fileName, independentProcessLockerState);
        }
        
        public System.Threading.Tasks.Task UpdateIndependentProcessLockerAsync(string fileName, bool independentProcessLockerState) {
            return base.Channel.UpdateIndependentProcessLockerAsync(fileName, independentProcessLockerState);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation> GetItemInfo(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType storageItemType) {
            return base.Channel.GetItemInfo(id, storageItemType);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation>> GetItemInfoAsync(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType storageItemType) {
            return base.Channel.GetItemInfoAsync(id, storageItemType);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> GetStorageItemInfo(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType storageItemType) {
            return base.Channel.GetStorageItemInfo(id, storageItemType);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetStorageItemInfoAsync(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType storageItemType) {
            return base.Channel.GetStorageItemInfoAsync(id, storageItemType);
        }
        
        public void ForceCloseAttachment(string fileName) {
            base.Channel.ForceCloseAttachment(fileName);
        }
        
        public System.Threading.Tasks.Task ForceCloseAttachmentAsync(string fileName) {
            return base.Channel.ForceCloseAttachmentAsync(fileName);
        }
        
        public void LogExceptionToSplunk(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.ExceptionInfo exceptionInfo) {
            base.Channel.LogExceptionToSplunk(targetProcessInfo, exceptionInfo);
        }
        
        public System.Threading.Tasks.Task LogExceptionToSplunkAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.ExceptionInfo exceptionInfo) {
            return base.Channel.LogExceptionToSplunkAsync(targetProcessInfo, exceptionInfo);
        }
        
        public void LogLocalBackupFileCreated(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.LocalBackupFileCreated content) {
            base.Channel.LogLocalBackupFileCreated(targetProcessInfo, content);
        }
        
        public System.Threading.Tasks.Task LogLocalBackupFileCreatedAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.LocalBackupFileCreated content) {
            return base.Channel.LogLocalBackupFileCreatedAsync(targetProcessInfo, content);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.OutlookDocumentListPanelVisualParameters GetOutlookDocumentListVisualParameters() {
            return base.Channel.GetOutlookDocumentListVisualParameters();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.OutlookDocumentListPanelVisualParameters> GetOutlookDocumentListVisualParametersAsync() {
            return base.Channel.GetOutlookDocumentListVisualParametersAsync();
        }
        
        public void SaveOutlookDocumentListParameters(ZentaNor.Client.Common.Contracts.Models.OutlookDocumentListPanelVisualParameters param) {
            base.Channel.SaveOutlookDocumentListParameters(param);
        }
        
        public System.Threading.Tasks.Task SaveOutlookDocumentListParametersAsync(ZentaNor.Client.Common.Contracts.Models.OutlookDocumentListPanelVisualParameters param) {
            return base.Channel.SaveOutlookDocumentListParametersAsync(param);
        }
        
        public System.Collections.Generic.List<string> GetAllAvailableForOpeningExtensions() {
            return base.Channel.GetAllAvailableForOpeningExtensions();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<string>> GetAllAvailableForOpeningExtensionsAsync() {
            return base.Channel.GetAllAvailableForOpeningExtensionsAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult SetDocumentInfo(string id, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profile, string name, System.Nullable<bool> allowClosed) {
            return base.Channel.SetDocumentInfo(id, profile, name, allowClosed);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> SetDocumentInfoAsync(string id, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profile, string name, System.Nullable<bool> allowClosed) {
            return base.Channel.SetDocumentInfoAsync(id, profile, name, allowClosed);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation> SetContainerInfo(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profile, string name) {
            return base.Channel.SetContainerInfo(itemInfo, profile, name);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation>> SetContainerInfoAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profile, string name) {
            return base.Channel.SetContainerInfoAsync(itemInfo, profile, name);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.DocumentPreviewResponse> GetDocumentPreviewUrl(string id, string version, ZentaNor.Rest.Contracts.Enums.ApiVersion apiVersion, string operationId) {
            return base.Channel.GetDocumentPreviewUrl(id, version, apiVersion, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.DocumentPreviewResponse>> GetDocumentPreviewUrlAsync(string id, string version, ZentaNor.Rest.Contracts.Enums.ApiVersion apiVersion, string operationId) {
            return base.Channel.GetDocumentPreviewUrlAsync(id, version, apiVersion, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.UserInfo> GetUserInfoById(string userId) {
            return base.Channel.GetUserInfoById(userId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.UserInfo>> GetUserInfoByIdAsync(string userId) {
            return base.Channel.GetUserInfoByIdAsync(userId);
        }
        
        public bool GetPreserveAttachmentMarkup() {
            return base.Channel.GetPreserveAttachmentMarkup();
        }
        
        public System.Threading.Tasks.Task<bool> GetPreserveAttachmentMarkupAsync() {
            return base.Channel.GetPreserveAttachmentMarkupAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, string operationId) {
            return base.Channel.GetDefaultTemplate(cabinetId, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.DefaultCabinetTemplate>>> GetDefaultTemplateAsync(string cabinetId, string operationId) {
            return base.Channel.GetDefaultTemplateAsync(cabinetId, operationId);
        }
        
        public bool GetWordAllowBackgroundSaving() {
            return base.Channel.GetWordAllowBackgroundSaving();
        }
        
        public System.Threading.Tasks.Task<bool> GetWordAllowBackgroundSavingAsync() {
            return base.Channel.GetWordAllowBackgroundSavingAsync();
        }
        
        public void RespondEmail(ZentaNor.Client.Common.Contracts.Models.DocumentInfo email, ZentaNor.Client.Common.Contracts.Infrastructure.EmailResponseType responseType) {
            base.Channel.RespondEmail(email, responseType);
        }
        
        public System.Threading.Tasks.Task RespondEmailAsync(ZentaNor.Client.Common.Contracts.Models.DocumentInfo email, ZentaNor.Client.Common.Contracts.Infrastructure.EmailResponseType responseType) {
            return base.Channel.RespondEmailAsync(email, responseType);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult Lock(string id, string comment) {
            return base.Channel.Lock(id, comment);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> LockAsync(string id, string comment) {
            return base.Channel.LockAsync(id, comment);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult Unlock(string id) {
            return base.Channel.Unlock(id);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> UnlockAsync(string id) {
            return base.Channel.UnlockAsync(id);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.LockInfoModel> GetDocumentLockStatus(string documentId) {
            return base.Channel.GetDocumentLockStatus(documentId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.LockInfoModel>> GetDocumentLockStatusAsync(string documentId) {
            return base.Channel.GetDocumentLockStatusAsync(documentId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<string> GetDocumentCabinetId(string documentId) {
            return base.Channel.GetDocumentCabinetId(documentId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetDocumentCabinetIdAsync(string documentId) {
            return base.Channel.GetDocumentCabinetIdAsync(documentId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<string> GetDocumentRepositoryId(string documentId) {
            return base.Channel.GetDocumentRepositoryId(documentId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetDocumentRepositoryIdAsync(string documentId) {
            return base.Channel.GetDocumentRepositoryIdAsync(documentId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.Search.SubContainersSearchInfo> GetSubContainersSearchInfo(string containerId, string operationId) {
            return base.Channel.GetSubContainersSearchInfo(containerId, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.Search.SubContainersSearchInfo>> GetSubContainersSearchInfoAsync(string containerId, string operationId) {
            return base.Channel.GetSubContainersSearchInfoAsync(containerId, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetInfo> GetItemCabinet(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model) {
            return base.Channel.GetItemCabinet(model);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetInfo>> GetItemCabinetAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model) {
            return base.Channel.GetItemCabinetAsync(model);
        }
        
        public void LogTimeBenchmarkForAction(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.TimeBenchmarkContent content) {
            base.Channel.LogTimeBenchmarkForAction(targetProcessInfo, content);
        }
        
        public System.Threading.Tasks.Task LogTimeBenchmarkForActionAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.TimeBenchmarkContent content) {
            return base.Channel.LogTimeBenchmarkForActionAsync(targetProcessInfo, content);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.NdDocumentEchoInfo GetNdDocumentInfo(string documentId) {
            return base.Channel.GetNdDocumentInfo(documentId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.NdDocumentEchoInfo> GetNdDocumentInfoAsync(string documentId) {
            return base.Channel.GetNdDocumentInfoAsync(documentId);
        }
        
        public void LogAddinLoadTime(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.AddinLoadTimeContent content) {
            base.Channel.LogAddinLoadTime(targetProcessInfo, content);
        }
        
        public System.Threading.Tasks.Task LogAddinLoadTimeAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.Client.Common.Contracts.Models.Splunk.AddinLoadTimeContent content) {
            return base.Channel.LogAddinLoadTimeAsync(targetProcessInfo, content);
        }

        public void LogEmailAttachmentSavingInfo(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.EmailManagement.AttachMatch.SplunkModels.AttachMatchEventContent attachMatchEventContent)
        {
            base.Channel.LogEmailAttachmentSavingInfo(targetProcessInfo, attachMatchEventContent);
        }

        public System.Threading.Tasks.Task LogEmailAttachmentSavingInfoAsync(ZentaNor.Client.Common.Contracts.Models.Splunk.TargetProcessInfo targetProcessInfo, ZentaNor.EmailManagement.AttachMatch.SplunkModels.AttachMatchEventContent attachMatchEventContent)
        {
            return base.Channel.LogEmailAttachmentSavingInfoAsync(targetProcessInfo, attachMatchEventContent);
        }

        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult> CheckRule(ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription envelopeId, ZentaNor.Rest.Contracts.Enums.V2.DlpRules rule, string repositoryId) {
            return base.Channel.CheckRule(envelopeId, rule, repositoryId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult>> CheckRuleAsync(ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription envelopeId, ZentaNor.Rest.Contracts.Enums.V2.DlpRules rule, string repositoryId) {
            return base.Channel.CheckRuleAsync(envelopeId, rule, repositoryId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.BulkDlpRuleCheckResult> BulkCheckRule(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription> envelopeIds, ZentaNor.Rest.Contracts.Enums.V2.DlpRules rule, string repositoryId) {
            return base.Channel.BulkCheckRule(envelopeIds, rule, repositoryId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.BulkDlpRuleCheckResult>> BulkCheckRuleAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription> envelopeIds, ZentaNor.Rest.Contracts.Enums.V2.DlpRules rule, string repositoryId) {
            return base.Channel.BulkCheckRuleAsync(envelopeIds, rule, repositoryId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult> CheckRulesOffline(ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription envelopeId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.DlpRules> rules) {
            return base.Channel.CheckRulesOffline(envelopeId, rules);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult>> CheckRulesOfflineAsync(ZentaNor.Client.Common.Contracts.Models.EnvelopeIdDescription envelopeId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.DlpRules> rules) {
            return base.Channel.CheckRulesOfflineAsync(envelopeId, rules);
        }
        
        public bool IsMipEnabled(string repositoryId) {
            return base.Channel.IsMipEnabled(repositoryId);
        }
        
        public System.Threading.Tasks.Task<bool> IsMipEnabledAsync(string repositoryId) {
            return base.Channel.IsMipEnabledAsync(repositoryId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentContainer>> GetDocumenContainers(string documentId) {
            return base.Channel.GetDocumenContainers(documentId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentContainer>>> GetDocumenContainersAsync(string documentId) {
            return base.Channel.GetDocumenContainersAsync(documentId);
        }
        
        public ZentaNor.Client.Common.Contracts.Enums.ConnectionToZentaNorState GetConnectionToZentaNorState() {
            return base.Channel.GetConnectionToZentaNorState();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Enums.ConnectionToZentaNorState> GetConnectionToZentaNorStateAsync() {
            return base.Channel.GetConnectionToZentaNorStateAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.UserGroup>> GetCabinetUserGroups(string cabinetId) {
            return base.Channel.GetCabinetUserGroups(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.UserGroup>>> GetCabinetUserGroupsAsync(string cabinetId) {
            return base.Channel.GetCabinetUserGroupsAsync(cabinetId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId) {
            return base.Channel.GetCabinetDefaultUserGroups(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.UserGroupRights>>> GetCabinetDefaultUserGroupsAsync(string cabinetId) {
            return base.Channel.GetCabinetDefaultUserGroupsAsync(cabinetId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Client.DTO.NdUserInfo>> GetUserGroupMembers(string userGroupId) {
            return base.Channel.GetUserGroupMembers(userGroupId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Client.DTO.NdUserInfo>>> GetUserGroupMembersAsync(string userGroupId) {
            return base.Channel.GetUserGroupMembersAsync(userGroupId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ItemPermissionsInfo> GetDefaultACL(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType itemType, ZentaNor.Client.Common.Contracts.Models.CabinetInfo cabinetInfo, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.ProfileValue> profileAttributes) {
            return base.Channel.GetDefaultACL(id, itemType, cabinetInfo, profileAttributes);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ItemPermissionsInfo>> GetDefaultACLAsync(string id, ZentaNor.Client.Common.Contracts.Models.StorageItemType itemType, ZentaNor.Client.Common.Contracts.Models.CabinetInfo cabinetInfo, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.ProfileValue> profileAttributes) {
            return base.Channel.GetDefaultACLAsync(id, itemType, cabinetInfo, profileAttributes);
        }
        
        public void RegisterDocumentEmailCopyAction(string documentId, System.Nullable<int> documentVersion, string historyAction) {
            base.Channel.RegisterDocumentEmailCopyAction(documentId, documentVersion, historyAction);
        }
        
        public System.Threading.Tasks.Task RegisterDocumentEmailCopyActionAsync(string documentId, System.Nullable<int> documentVersion, string historyAction) {
            return base.Channel.RegisterDocumentEmailCopyActionAsync(documentId, documentVersion, historyAction);
        }
        
        public void RegisterDocumentEmailLinkAction(string documentId, string historyAction) {
            base.Channel.RegisterDocumentEmailLinkAction(documentId, historyAction);
        }

        public System.Threading.Tasks.Task RegisterDocumentEmailLinkActionAsync(string documentId, string historyAction) {
            return base.Channel.RegisterDocumentEmailLinkActionAsync(documentId, historyAction);
        }
        
        public System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count) {
            return base.Channel.GetTopProcessedVersionsInfo(count);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentVersionShortInfo>> GetTopProcessedVersionsInfoAsync(int count) {
            return base.Channel.GetTopProcessedVersionsInfoAsync(count);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetCollaborationSpaces(string cabinetId, int count, string skipToken, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string operationId) {
            return base.Channel.GetCollaborationSpaces(cabinetId, count, skipToken, sortingInfo, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetCollaborationSpacesAsync(string cabinetId, int count, string skipToken, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string operationId) {
            return base.Channel.GetCollaborationSpacesAsync(cabinetId, count, skipToken, sortingInfo, operationId);
        }
        
        public bool GetCabinetOpenState(string cabinetId, ZentaNor.Client.Common.Contracts.Models.StorageItemType itemType) {
            return base.Channel.GetCabinetOpenState(cabinetId, itemType);
        }
        
        public System.Threading.Tasks.Task<bool> GetCabinetOpenStateAsync(string cabinetId, ZentaNor.Client.Common.Contracts.Models.StorageItemType itemType) {
            return base.Channel.GetCabinetOpenStateAsync(cabinetId, itemType);
        }
        
        public void UpdateCabinetOpenState(string cabinetId, bool state) {
            base.Channel.UpdateCabinetOpenState(cabinetId, state);
        }
        
        public System.Threading.Tasks.Task UpdateCabinetOpenStateAsync(string cabinetId, bool state) {
            return base.Channel.UpdateCabinetOpenStateAsync(cabinetId, state);
        }
        
        public bool GetSecurityTemplatesVisibilitySetting() {
            return base.Channel.GetSecurityTemplatesVisibilitySetting();
        }
        
        public System.Threading.Tasks.Task<bool> GetSecurityTemplatesVisibilitySettingAsync() {
            return base.Channel.GetSecurityTemplatesVisibilitySettingAsync();
        }
        
        public bool ShowLogin(System.Nullable<nint> parentWindowHandle, bool showConfirmation, bool bypassOfflineMode) {
            return base.Channel.ShowLogin(parentWindowHandle, showConfirmation, bypassOfflineMode);
        }
        
        public System.Threading.Tasks.Task<bool> ShowLoginAsync(System.Nullable<nint> parentWindowHandle, bool showConfirmation, bool bypassOfflineMode) {
            return base.Channel.ShowLoginAsync(parentWindowHandle, showConfirmation, bypassOfflineMode);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo> UploadFile(string filePath, string documentName, ZentaNor.Client.Common.Contracts.Models.StorageItemInfo filingContainer, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> attributes, ZentaNor.Client.Common.Contracts.Models.EmailMetadata emailMetadata, System.Nullable<System.DateTime> emailSentDate, bool waitForFileCopyingToEchoFolder, bool deleteFileAfterCopyingToEchoFolder) {
            return base.Channel.UploadFile(filePath, documentName, filingContainer, attributes, emailMetadata, emailSentDate, waitForFileCopyingToEchoFolder, deleteFileAfterCopyingToEchoFolder);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo>> UploadFileAsync(string filePath, string documentName, ZentaNor.Client.Common.Contracts.Models.StorageItemInfo filingContainer, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> attributes, ZentaNor.Client.Common.Contracts.Models.EmailMetadata emailMetadata, System.Nullable<System.DateTime> emailSentDate, bool waitForFileCopyingToEchoFolder, bool deleteFileAfterCopyingToEchoFolder) {
            return base.Channel.UploadFileAsync(filePath, documentName, filingContainer, attributes, emailMetadata, emailSentDate, waitForFileCopyingToEchoFolder, deleteFileAfterCopyingToEchoFolder);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult LinkDocuments(string documentId, System.Collections.Generic.List<string> documentsForLinking) {
            return base.Channel.LinkDocuments(documentId, documentsForLinking);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> LinkDocumentsAsync(string documentId, System.Collections.Generic.List<string> documentsForLinking) {
            return base.Channel.LinkDocumentsAsync(documentId, documentsForLinking);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.ContainerPermission> GetUserPermission(string containerId, string operationId) {
            return base.Channel.GetUserPermission(containerId, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.ContainerPermission>> GetUserPermissionAsync(string containerId, string operationId) {
            return base.Channel.GetUserPermissionAsync(containerId, operationId);
        }
        
        public string GetVersionLabel(string documentId, int versionNumber, string userId) {
            return base.Channel.GetVersionLabel(documentId, versionNumber, userId);
        }
        
        public System.Threading.Tasks.Task<string> GetVersionLabelAsync(string documentId, int versionNumber, string userId) {
            return base.Channel.GetVersionLabelAsync(documentId, versionNumber, userId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<string> GetDocumentServiceRegion(string documentId) {
            return base.Channel.GetDocumentServiceRegion(documentId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetDocumentServiceRegionAsync(string documentId) {
            return base.Channel.GetDocumentServiceRegionAsync(documentId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId) {
            return base.Channel.GetFlexStoreLocations(repositoryId, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.FlexStoreLocationInfo>>> GetFlexStoreLocationsAsync(string repositoryId, string operationId) {
            return base.Channel.GetFlexStoreLocationsAsync(repositoryId, operationId);
        }
        
        public System.Nullable<ZentaNor.Client.Common.Contracts.Enums.EmailSelectedSaveTypes> GetOutlookQuickSelectionRule() {
            return base.Channel.GetOutlookQuickSelectionRule();
        }
        
        public System.Threading.Tasks.Task<System.Nullable<ZentaNor.Client.Common.Contracts.Enums.EmailSelectedSaveTypes>> GetOutlookQuickSelectionRuleAsync() {
            return base.Channel.GetOutlookQuickSelectionRuleAsync();
        }
        
        public int GetOutlookEmailUploadLimit() {
            return base.Channel.GetOutlookEmailUploadLimit();
        }
        
        public System.Threading.Tasks.Task<int> GetOutlookEmailUploadLimitAsync() {
            return base.Channel.GetOutlookEmailUploadLimitAsync();
        }
        
        public ZentaNor.Client.Common.Contracts.Enums.RegionStates GetOutlookNavigationPaneRegionState() {
            return base.Channel.GetOutlookNavigationPaneRegionState();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Enums.RegionStates> GetOutlookNavigationPaneRegionStateAsync() {
            return base.Channel.GetOutlookNavigationPaneRegionStateAsync();
        }
        
        public ZentaNor.Rest.Client.DTO.NdUserInfo GetUserInfoByToken(string accessToken) {
            return base.Channel.GetUserInfoByToken(accessToken);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Client.DTO.NdUserInfo> GetUserInfoByTokenAsync(string accessToken) {
            return base.Channel.GetUserInfoByTokenAsync(accessToken);
        }
        
        public bool AuthenticateWithPkce(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData) {
            return base.Channel.AuthenticateWithPkce(authorizationData);
        }
        
        public System.Threading.Tasks.Task<bool> AuthenticateWithPkceAsync(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData) {
            return base.Channel.AuthenticateWithPkceAsync(authorizationData);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.SecuredLinkModel> GetSecuredLink(string documentId, string password, System.Nullable<System.DateTime> expirationDate, System.Nullable<bool> download, System.Nullable<int> version, System.Nullable<bool> @lock, System.Nullable<bool> notifyMe) {
            return base.Channel.GetSecuredLink(documentId, password, expirationDate, download, version, @lock, notifyMe);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.SecuredLinkModel>> GetSecuredLinkAsync(string documentId, string password, System.Nullable<System.DateTime> expirationDate, System.Nullable<bool> download, System.Nullable<int> version, System.Nullable<bool> @lock, System.Nullable<bool> notifyMe) {
            return base.Channel.GetSecuredLinkAsync(documentId, password, expirationDate, download, version, @lock, notifyMe);
        }
        
        public void CreateEmailWithDocumentsLinksExtended(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject, System.Collections.Generic.List<string> recipients, string text, bool allowDownloadForSecuredLinks, System.Nullable<System.DateTime> expirationDate) {
            base.Channel.CreateEmailWithDocumentsLinksExtended(documentLinksInfo, hostName, userName, subject, recipients, text, allowDownloadForSecuredLinks, expirationDate);
        }
        
        public System.Threading.Tasks.Task CreateEmailWithDocumentsLinksExtendedAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject, System.Collections.Generic.List<string> recipients, string text, bool allowDownloadForSecuredLinks, System.Nullable<System.DateTime> expirationDate) {
            return base.Channel.CreateEmailWithDocumentsLinksExtendedAsync(documentLinksInfo, hostName, userName, subject, recipients, text, allowDownloadForSecuredLinks, expirationDate);
        }
        
        public string GetCurrentUserName() {
            return base.Channel.GetCurrentUserName();
        }
        
        public System.Threading.Tasks.Task<string> GetCurrentUserNameAsync() {
            return base.Channel.GetCurrentUserNameAsync();
        }
        
        public void CreateEmailWithDownloadedDocument(string tempFilePath, ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo echoInfo) {
            base.Channel.CreateEmailWithDownloadedDocument(tempFilePath, echoInfo);
        }
        
        public System.Threading.Tasks.Task CreateEmailWithDownloadedDocumentAsync(string tempFilePath, ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo echoInfo) {
            return base.Channel.CreateEmailWithDownloadedDocumentAsync(tempFilePath, echoInfo);
        }
        
        public bool IsIntegrationDisabled(bool bypassOfflineMode) {
            return base.Channel.IsIntegrationDisabled(bypassOfflineMode);
        }
        
        public System.Threading.Tasks.Task<bool> IsIntegrationDisabledAsync(bool bypassOfflineMode) {
            return base.Channel.IsIntegrationDisabledAsync(bypassOfflineMode);
        }
        
        public bool IsOfflineMode() {
            return base.Channel.IsOfflineMode();
        }
        
        public System.Threading.Tasks.Task<bool> IsOfflineModeAsync() {
            return base.Channel.IsOfflineModeAsync();
        }
        
        public void SwitchOfflineMode(bool isOffline) {
            base.Channel.SwitchOfflineMode(isOffline);
        }
        
        public System.Threading.Tasks.Task SwitchOfflineModeAsync(bool isOffline) {
            return base.Channel.SwitchOfflineModeAsync(isOffline);
        }
        
        public bool CheckNdLocationColumnAddedToFolder(string folderId, string viewName) {
            return base.Channel.CheckNdLocationColumnAddedToFolder(folderId, viewName);
        }
        
        public System.Threading.Tasks.Task<bool> CheckNdLocationColumnAddedToFolderAsync(string folderId, string viewName) {
            return base.Channel.CheckNdLocationColumnAddedToFolderAsync(folderId, viewName);
        }
        
        public void UpdateNdLocationColumnInfo(string folderId, string viewName, bool hasBeenAdded) {
            base.Channel.UpdateNdLocationColumnInfo(folderId, viewName, hasBeenAdded);
        }
        
        public System.Threading.Tasks.Task UpdateNdLocationColumnInfoAsync(string folderId, string viewName, bool hasBeenAdded) {
            return base.Channel.UpdateNdLocationColumnInfoAsync(folderId, viewName, hasBeenAdded);
        }
        
        public ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse ObtainAccessToken(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData, string clientId, string clientSecret) {
            return base.Channel.ObtainAccessToken(authorizationData, clientId, clientSecret);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse> ObtainAccessTokenAsync(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData, string clientId, string clientSecret) {
            return base.Channel.ObtainAccessTokenAsync(authorizationData, clientId, clientSecret);
        }
        
        public bool GetDeliverSecuredLinkEnabled() {
            return base.Channel.GetDeliverSecuredLinkEnabled();
        }
        
        public System.Threading.Tasks.Task<bool> GetDeliverSecuredLinkEnabledAsync() {
            return base.Channel.GetDeliverSecuredLinkEnabledAsync();
        }
        
        public bool GetDeDupeEML() {
            return base.Channel.GetDeDupeEML();
        }
        
        public System.Threading.Tasks.Task<bool> GetDeDupeEMLAsync() {
            return base.Channel.GetDeDupeEMLAsync();
        }
        
        public bool GetSaveEmailBodiesWithRdo() {
            return base.Channel.GetSaveEmailBodiesWithRdo();
        }
        
        public System.Threading.Tasks.Task<bool> GetSaveEmailBodiesWithRdoAsync() {
            return base.Channel.GetSaveEmailBodiesWithRdoAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> GetContainerInfo(string id, string operationId) {
            return base.Channel.GetContainerInfo(id, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetContainerInfoAsync(string id, string operationId) {
            return base.Channel.GetContainerInfoAsync(id, operationId);
        }
        
        public bool GetConvertToMht() {
            return base.Channel.GetConvertToMht();
        }
        
        public System.Threading.Tasks.Task<bool> GetConvertToMhtAsync() {
            return base.Channel.GetConvertToMhtAsync();
        }
        
        public string GetCompareDialogExtendedExtensions() {
            return base.Channel.GetCompareDialogExtendedExtensions();
        }
        
        public System.Threading.Tasks.Task<string> GetCompareDialogExtendedExtensionsAsync() {
            return base.Channel.GetCompareDialogExtendedExtensionsAsync();
        }
        
        public bool GetFileSMIMEDecrypted() {
            return base.Channel.GetFileSMIMEDecrypted();
        }
        
        public System.Threading.Tasks.Task<bool> GetFileSMIMEDecryptedAsync() {
            return base.Channel.GetFileSMIMEDecryptedAsync();
        }
        
        public System.Collections.Generic.List<string> GetIdsOfEmailsToSave() {
            return base.Channel.GetIdsOfEmailsToSave();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<string>> GetIdsOfEmailsToSaveAsync() {
            return base.Channel.GetIdsOfEmailsToSaveAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<string>> GetUserGroups() {
            return base.Channel.GetUserGroups();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<string>>> GetUserGroupsAsync() {
            return base.Channel.GetUserGroupsAsync();
        }
        
        public void CopyDocumentIdToClipboard(string id) {
            base.Channel.CopyDocumentIdToClipboard(id);
        }
        
        public System.Threading.Tasks.Task CopyDocumentIdToClipboardAsync(string id) {
            return base.Channel.CopyDocumentIdToClipboardAsync(id);
        }
        
        public void CopyContainerIdToClipboard(string id) {
            base.Channel.CopyContainerIdToClipboard(id);
        }
        
        public System.Threading.Tasks.Task CopyContainerIdToClipboardAsync(string id) {
            return base.Channel.CopyContainerIdToClipboardAsync(id);
        }
        
        public void CopyContainerLinkToClipboard(string containerId, ZentaNor.Client.Common.Contracts.Models.StorageItemType containerType) {
            base.Channel.CopyContainerLinkToClipboard(containerId, containerType);
        }
        
        public System.Threading.Tasks.Task CopyContainerLinkToClipboardAsync(string containerId, ZentaNor.Client.Common.Contracts.Models.StorageItemType containerType) {
            return base.Channel.CopyContainerLinkToClipboardAsync(containerId, containerType);
        }
        
        public string GetContainerLink(string containerId, ZentaNor.Client.Common.Contracts.Models.StorageItemType containerType) {
            return base.Channel.GetContainerLink(containerId, containerType);
        }
        
        public System.Threading.Tasks.Task<string> GetContainerLinkAsync(string containerId, ZentaNor.Client.Common.Contracts.Models.StorageItemType containerType) {
            return base.Channel.GetContainerLinkAsync(containerId, containerType);
        }
        
        public void CopyMultipleDocumentsIdsToClipboard(string ids) {
            base.Channel.CopyMultipleDocumentsIdsToClipboard(ids);
        }
        
        public System.Threading.Tasks.Task CopyMultipleDocumentsIdsToClipboardAsync(string ids) {
            return base.Channel.CopyMultipleDocumentsIdsToClipboardAsync(ids);
        }
        
        public void CopyDocumentLinkToClipboard(string envelopeId, System.Nullable<int> version) {
            base.Channel.CopyDocumentLinkToClipboard(envelopeId, version);
        }
        
        public System.Threading.Tasks.Task CopyDocumentLinkToClipboardAsync(string envelopeId, System.Nullable<int> version) {
            return base.Channel.CopyDocumentLinkToClipboardAsync(envelopeId, version);
        }
        
        public void CopyGroupLinkToClopboard(System.Collections.Generic.List<string> documentIds) {
            base.Channel.CopyGroupLinkToClopboard(documentIds);
        }
        
        public System.Threading.Tasks.Task CopyGroupLinkToClopboardAsync(System.Collections.Generic.List<string> documentIds) {
            return base.Channel.CopyGroupLinkToClopboardAsync(documentIds);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.NdPathItem>> GetItemPath(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem) {
            return base.Channel.GetItemPath(storageItem);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.NdPathItem>>> GetItemPathAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem) {
            return base.Channel.GetItemPathAsync(storageItem);
        }
        
        public string CreateUniqueBackupFileForUser(string userId, string fileName) {
            return base.Channel.CreateUniqueBackupFileForUser(userId, fileName);
        }
        
        public System.Threading.Tasks.Task<string> CreateUniqueBackupFileForUserAsync(string userId, string fileName) {
            return base.Channel.CreateUniqueBackupFileForUserAsync(userId, fileName);
        }
        
        public string CreateUniqueBackupFileForCurrentUser(string fileName) {
            return base.Channel.CreateUniqueBackupFileForCurrentUser(fileName);
        }
        
        public System.Threading.Tasks.Task<string> CreateUniqueBackupFileForCurrentUserAsync(string fileName) {
            return base.Channel.CreateUniqueBackupFileForCurrentUserAsync(fileName);
        }
        
        public void StartClearBackupFolderTimer() {
            base.Channel.StartClearBackupFolderTimer();
        }
        
        public System.Threading.Tasks.Task StartClearBackupFolderTimerAsync() {
            return base.Channel.StartClearBackupFolderTimerAsync();
        }
        
        public bool GetDontShowStampConflictDialog() {
            return base.Channel.GetDontShowStampConflictDialog();
        }
        
        public System.Threading.Tasks.Task<bool> GetDontShowStampConflictDialogAsync() {
            return base.Channel.GetDontShowStampConflictDialogAsync();
        }
        
        public void SetDontShowStampConflictDialog(bool value) {
            base.Channel.SetDontShowStampConflictDialog(value);
        }
        
        public System.Threading.Tasks.Task SetDontShowStampConflictDialogAsync(bool value) {
            return base.Channel.SetDontShowStampConflictDialogAsync(value);
        }
        
        public System.Nullable<ZentaNor.Client.Common.Contracts.Models.OnConflictBehavior> GetOnConflictDefaultBehavior() {
            return base.Channel.GetOnConflictDefaultBehavior();
        }
        
        public System.Threading.Tasks.Task<System.Nullable<ZentaNor.Client.Common.Contracts.Models.OnConflictBehavior>> GetOnConflictDefaultBehaviorAsync() {
            return base.Channel.GetOnConflictDefaultBehaviorAsync();
        }
        
        public void SetConflictDefaultBehavior(System.Nullable<ZentaNor.Client.Common.Contracts.Models.OnConflictBehavior> defaultBehavior) {
            base.Channel.SetConflictDefaultBehavior(defaultBehavior);
        }
        
        public System.Threading.Tasks.Task SetConflictDefaultBehaviorAsync(System.Nullable<ZentaNor.Client.Common.Contracts.Models.OnConflictBehavior> defaultBehavior) {
            return base.Channel.SetConflictDefaultBehaviorAsync(defaultBehavior);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetHomeContent(string documentTypeFilter) {
            return base.Channel.GetHomeContent(documentTypeFilter);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>>> GetHomeContentAsync(string documentTypeFilter) {
            return base.Channel.GetHomeContentAsync(documentTypeFilter);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentlyAccessedDocuments(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId) {
            return base.Channel.GetRecentlyAccessedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetRecentlyAccessedDocumentsAsync(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId) {
            return base.Channel.GetRecentlyAccessedDocumentsAsync(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentlyOpenedDocuments(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId) {
            return base.Channel.GetRecentlyOpenedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetRecentlyOpenedDocumentsAsync(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId) {
            return base.Channel.GetRecentlyOpenedDocumentsAsync(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentlyEditedDocuments(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId) {
            return base.Channel.GetRecentlyEditedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetRecentlyEditedDocumentsAsync(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId) {
            return base.Channel.GetRecentlyEditedDocumentsAsync(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentlyAddedDocuments(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId) {
            return base.Channel.GetRecentlyAddedDocuments(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetRecentlyAddedDocumentsAsync(string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skiptoken, string operationId) {
            return base.Channel.GetRecentlyAddedDocumentsAsync(documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetRecentWorkspaces(string cabinetId) {
            return base.Channel.GetRecentWorkspaces(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetRecentWorkspacesAsync(string cabinetId) {
            return base.Channel.GetRecentWorkspacesAsync(cabinetId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId) {
            return base.Channel.GetFavoriteWorkspaces(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetFavoriteWorkspacesAsync(string cabinetId) {
            return base.Channel.GetFavoriteWorkspacesAsync(cabinetId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> GetDirectories(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo parentDirectory) {
            return base.Channel.GetDirectories(parentDirectory);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetDirectoriesAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo parentDirectory) {
            return base.Channel.GetDirectoriesAsync(parentDirectory);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> Search(ZentaNor.Client.Common.Contracts.Models.SearchRequest searchRequest, bool foldersOnly, string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId) {
            return base.Channel.Search(searchRequest, foldersOnly, documentTypeFilter, loadEmailAttributes, sortingInfo, skipToken, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> SearchAsync(ZentaNor.Client.Common.Contracts.Models.SearchRequest searchRequest, bool foldersOnly, string documentTypeFilter, bool loadEmailAttributes, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId) {
            return base.Channel.SearchAsync(searchRequest, foldersOnly, documentTypeFilter, loadEmailAttributes, sortingInfo, skipToken, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentResult> ObtainDocument(ZentaNor.Client.Common.Contracts.Models.StorageItemVersionInfo info, ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentMode mode, ZentaNor.Client.Common.Contracts.Models.Splunk.ObtainProcessInitializedPlace obtainProcessInitializedPlace, bool isObtainingFormIndependentProcess) {
            return base.Channel.ObtainDocument(info, mode, obtainProcessInitializedPlace, isObtainingFormIndependentProcess);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentResult>> ObtainDocumentAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemVersionInfo info, ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentMode mode, ZentaNor.Client.Common.Contracts.Models.Splunk.ObtainProcessInitializedPlace obtainProcessInitializedPlace, bool isObtainingFormIndependentProcess) {
            return base.Channel.ObtainDocumentAsync(info, mode, obtainProcessInitializedPlace, isObtainingFormIndependentProcess);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentResult> ObtainDocumentAttachment(ZentaNor.Client.Common.Contracts.Models.StorageItemAttacmentInfo info) {
            return base.Channel.ObtainDocumentAttachment(info);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentResult>> ObtainDocumentAttachmentAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemAttacmentInfo info) {
            return base.Channel.ObtainDocumentAttachmentAsync(info);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo> GetDocumentInfo(string id, System.Nullable<int> versionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes, bool isVersionSpecific, bool checkDocumentOrVersionIsDeleted) {
            return base.Channel.GetDocumentInfo(id, versionNumber, optionalAttributes, isVersionSpecific, checkDocumentOrVersionIsDeleted);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo>> GetDocumentInfoAsync(string id, System.Nullable<int> versionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes, bool isVersionSpecific, bool checkDocumentOrVersionIsDeleted) {
            return base.Channel.GetDocumentInfoAsync(id, versionNumber, optionalAttributes, isVersionSpecific, checkDocumentOrVersionIsDeleted);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.LocationsTree> GetDocumentLocationsTree(string id) {
            return base.Channel.GetDocumentLocationsTree(id);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.LocationsTree>> GetDocumentLocationsTreeAsync(string id) {
            return base.Channel.GetDocumentLocationsTreeAsync(id);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, bool clearCache) {
            return base.Channel.GetVersionInfo(documentId, versionNumber, clearCache);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionInformation>> GetVersionInfoAsync(string documentId, int versionNumber, bool clearCache) {
            return base.Channel.GetVersionInfoAsync(documentId, versionNumber, clearCache);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> CreateMessage(bool isCabinetDestination, string directoryId, ZentaNor.Client.Common.Contracts.Models.DocumentInfo documentInfo, ZentaNor.Client.Common.Contracts.Models.EmailMetadata messageInfo, System.Nullable<System.DateTime> modified, System.Nullable<bool> allowClosedAttributes, string operationId) {
            return base.Channel.CreateMessage(isCabinetDestination, directoryId, documentInfo, messageInfo, modified, allowClosedAttributes, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo>> CreateMessageAsync(bool isCabinetDestination, string directoryId, ZentaNor.Client.Common.Contracts.Models.DocumentInfo documentInfo, ZentaNor.Client.Common.Contracts.Models.EmailMetadata messageInfo, System.Nullable<System.DateTime> modified, System.Nullable<bool> allowClosedAttributes, string operationId) {
            return base.Channel.CreateMessageAsync(isCabinetDestination, directoryId, documentInfo, messageInfo, modified, allowClosedAttributes, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> CreateDocumentForOutlookAttachment(bool isCabinetDestination, string directoryId, ZentaNor.Client.Common.Contracts.Models.DocumentInfo documentInfo, System.Nullable<bool> allowClosedAttributes, string operationId) {
            return base.Channel.CreateDocumentForOutlookAttachment(isCabinetDestination, directoryId, documentInfo, allowClosedAttributes, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo>> CreateDocumentForOutlookAttachmentAsync(bool isCabinetDestination, string directoryId, ZentaNor.Client.Common.Contracts.Models.DocumentInfo documentInfo, System.Nullable<bool> allowClosedAttributes, string operationId) {
            return base.Channel.CreateDocumentForOutlookAttachmentAsync(isCabinetDestination, directoryId, documentInfo, allowClosedAttributes, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DuplicationSearchResult> SearchDuplicates(string cabinetId, ZentaNor.Client.Common.Contracts.Models.StorageItemType directoryType, string directoryId, string parentWorkspaceId, ZentaNor.Client.Common.Contracts.Models.EmailDuplicateSearchData emailDuplicateSearchData, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profileAttributes, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions, string operationId) {
            return base.Channel.SearchDuplicates(cabinetId, directoryType, directoryId, parentWorkspaceId, emailDuplicateSearchData, profileAttributes, permissions, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DuplicationSearchResult>> SearchDuplicatesAsync(string cabinetId, ZentaNor.Client.Common.Contracts.Models.StorageItemType directoryType, string directoryId, string parentWorkspaceId, ZentaNor.Client.Common.Contracts.Models.EmailDuplicateSearchData emailDuplicateSearchData, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> profileAttributes, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions, string operationId) {
            return base.Channel.SearchDuplicatesAsync(cabinetId, directoryType, directoryId, parentWorkspaceId, emailDuplicateSearchData, profileAttributes, permissions, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult DeleteEmailShell(string id) {
            return base.Channel.DeleteEmailShell(id);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> DeleteEmailShellAsync(string id) {
            return base.Channel.DeleteEmailShellAsync(id);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult DeleteDocument(string id) {
            return base.Channel.DeleteDocument(id);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> DeleteDocumentAsync(string id) {
            return base.Channel.DeleteDocumentAsync(id);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult DeleteDocumentVersion(string id, int documentVersion, string localFileName, System.Nullable<int> previousOfficialVersion) {
            return base.Channel.DeleteDocumentVersion(id, documentVersion, localFileName, previousOfficialVersion);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> DeleteDocumentVersionAsync(string id, int documentVersion, string localFileName, System.Nullable<int> previousOfficialVersion) {
            return base.Channel.DeleteDocumentVersionAsync(id, documentVersion, localFileName, previousOfficialVersion);
        }
        
        public void SaveDocument(ZentaNor.Client.Common.Contracts.Models.SaveDocumentParameters parameters) {
            base.Channel.SaveDocument(parameters);
        }
        
        public System.Threading.Tasks.Task SaveDocumentAsync(ZentaNor.Client.Common.Contracts.Models.SaveDocumentParameters parameters) {
            return base.Channel.SaveDocumentAsync(parameters);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata> GetProfileAttributes(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model, bool loadDefaultings) {
            return base.Channel.GetProfileAttributes(model, loadDefaultings);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata>> GetProfileAttributesAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model, bool loadDefaultings) {
            return base.Channel.GetProfileAttributesAsync(model, loadDefaultings);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata> GetEmailProfileAttributes(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model, bool loadDefaultings) {
            return base.Channel.GetEmailProfileAttributes(model, loadDefaultings);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata>> GetEmailProfileAttributesAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo model, bool loadDefaultings) {
            return base.Channel.GetEmailProfileAttributesAsync(model, loadDefaultings);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetInfo> GetCabinetInfo(string id) {
            return base.Channel.GetCabinetInfo(id);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetInfo>> GetCabinetInfoAsync(string id) {
            return base.Channel.GetCabinetInfoAsync(id);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetMetadata> GetCabinetMetadata(string id) {
            return base.Channel.GetCabinetMetadata(id);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.CabinetMetadata>> GetCabinetMetadataAsync(string id) {
            return base.Channel.GetCabinetMetadataAsync(id);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, int lookupCount, System.Nullable<ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType> orderBy, bool includeClosedItems, string operationId) {
            return base.Channel.GetLookups(repositoryId, attributeId, parentAttributeValue, filter, lookupCount, orderBy, includeClosedItems, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LookupItem>>> GetLookupsAsync(string repositoryId, int attributeId, string parentAttributeValue, string filter, int lookupCount, System.Nullable<ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType> orderBy, bool includeClosedItems, string operationId) {
            return base.Channel.GetLookupsAsync(repositoryId, attributeId, parentAttributeValue, filter, lookupCount, orderBy, includeClosedItems, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LookupItem>> GetLookupsByPage(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, System.Nullable<ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType> orderBy, bool includeClosedItems, string operationId) {
            return base.Channel.GetLookupsByPage(repositoryId, attributeId, parentAttributeValue, filter, page, orderBy, includeClosedItems, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LookupItem>>> GetLookupsByPageAsync(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, System.Nullable<ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType> orderBy, bool includeClosedItems, string operationId) {
            return base.Channel.GetLookupsByPageAsync(repositoryId, attributeId, parentAttributeValue, filter, page, orderBy, includeClosedItems, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value) {
            return base.Channel.GetLookupItem(repositoryId, attributeId, parentAttributeValue, value);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.LookupItem>> GetLookupItemAsync(string repositoryId, int attributeId, string parentAttributeValue, string value) {
            return base.Channel.GetLookupItemAsync(repositoryId, attributeId, parentAttributeValue, value);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult SetMyDefaultSortScope(bool useSortByKey) {
            return base.Channel.SetMyDefaultSortScope(useSortByKey);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> SetMyDefaultSortScopeAsync(bool useSortByKey) {
            return base.Channel.SetMyDefaultSortScopeAsync(useSortByKey);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<bool> IsDefaultSortByKey() {
            return base.Channel.IsDefaultSortByKey();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<bool>> IsDefaultSortByKeyAsync() {
            return base.Channel.IsDefaultSortByKeyAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue) {
            return base.Channel.AddWorkspaceToFavorites(cabinetId, parentAttributeValue, childAttributeValue);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> AddWorkspaceToFavoritesAsync(string cabinetId, string parentAttributeValue, string childAttributeValue) {
            return base.Channel.AddWorkspaceToFavoritesAsync(cabinetId, parentAttributeValue, childAttributeValue);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId) {
            return base.Channel.AddWorkspaceToRecent(cabinetId, workspaceId, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> AddWorkspaceToRecentAsync(string cabinetId, string workspaceId, string operationId) {
            return base.Channel.AddWorkspaceToRecentAsync(cabinetId, workspaceId, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue, string operationId) {
            return base.Channel.AddWorkspaceToRecentByProfile(cabinetId, parentAttributeValue, childAttributeValue, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> AddWorkspaceToRecentByProfileAsync(string cabinetId, string parentAttributeValue, string childAttributeValue, string operationId) {
            return base.Channel.AddWorkspaceToRecentByProfileAsync(cabinetId, parentAttributeValue, childAttributeValue, operationId);
        }
        
        public string GetHostName() {
            return base.Channel.GetHostName();
        }
        
        public System.Threading.Tasks.Task<string> GetHostNameAsync() {
            return base.Channel.GetHostNameAsync();
        }
        
        public ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo GetDocumentEchoInfo(string fullFileName) {
            return base.Channel.GetDocumentEchoInfo(fullFileName);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> GetDocumentEchoInfoAsync(string fullFileName) {
            return base.Channel.GetDocumentEchoInfoAsync(fullFileName);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo GetDocumentEchoInfoByIdAndVersion(string documentId, int versionNumber) {
            return base.Channel.GetDocumentEchoInfoByIdAndVersion(documentId, versionNumber);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> GetDocumentEchoInfoByIdAndVersionAsync(string documentId, int versionNumber) {
            return base.Channel.GetDocumentEchoInfoByIdAndVersionAsync(documentId, versionNumber);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo ReadByLocalFileName(string filePath) {
            return base.Channel.ReadByLocalFileName(filePath);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo> ReadByLocalFileNameAsync(string filePath) {
            return base.Channel.ReadByLocalFileNameAsync(filePath);
        }
        
        public bool IsAuthenticationEnabled() {
            return base.Channel.IsAuthenticationEnabled();
        }
        
        public System.Threading.Tasks.Task<bool> IsAuthenticationEnabledAsync() {
            return base.Channel.IsAuthenticationEnabledAsync();
        }
        
        public void DisableAuthentication() {
            base.Channel.DisableAuthentication();
        }
        
        public System.Threading.Tasks.Task DisableAuthenticationAsync() {
            return base.Channel.DisableAuthenticationAsync();
        }
        
        public ZentaNor.Client.Common.Contracts.Models.AuthenticationConfiguration GetAuthenticationConfiguration(string clientId, string clientSecret) {
            return base.Channel.GetAuthenticationConfiguration(clientId, clientSecret);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.AuthenticationConfiguration> GetAuthenticationConfigurationAsync(string clientId, string clientSecret) {
            return base.Channel.GetAuthenticationConfigurationAsync(clientId, clientSecret);
        }
        
        public bool ProcessSaveAccessToken(System.Uri redirectUri) {
            return base.Channel.ProcessSaveAccessToken(redirectUri);
        }
        
        public System.Threading.Tasks.Task<bool> ProcessSaveAccessTokenAsync(System.Uri redirectUri) {
            return base.Channel.ProcessSaveAccessTokenAsync(redirectUri);
        }
        
        public void ProcessSaveAccessTokenFor3dParty(System.Uri redirectUri, string clientId, string clientSecret) {
            base.Channel.ProcessSaveAccessTokenFor3dParty(redirectUri, clientId, clientSecret);
        }
        
        public System.Threading.Tasks.Task ProcessSaveAccessTokenFor3dPartyAsync(System.Uri redirectUri, string clientId, string clientSecret) {
            return base.Channel.ProcessSaveAccessTokenFor3dPartyAsync(redirectUri, clientId, clientSecret);
        }
        
        public bool ProcessSavePkceAccessToken(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData) {
            return base.Channel.ProcessSavePkceAccessToken(authorizationData);
        }
        
        public System.Threading.Tasks.Task<bool> ProcessSavePkceAccessTokenAsync(ZentaNor.Client.Common.Contracts.Models.PkceAuthorizationData authorizationData) {
            return base.Channel.ProcessSavePkceAccessTokenAsync(authorizationData);
        }
        
        public void ProcessSaveTokenFor3dParty(ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse ndTokens, string clientId, string clientSecret) {
            base.Channel.ProcessSaveTokenFor3dParty(ndTokens, clientId, clientSecret);
        }
        
        public System.Threading.Tasks.Task ProcessSaveTokenFor3dPartyAsync(ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse ndTokens, string clientId, string clientSecret) {
            return base.Channel.ProcessSaveTokenFor3dPartyAsync(ndTokens, clientId, clientSecret);
        }
        
        public string GetAuthenticatedUserName() {
            return base.Channel.GetAuthenticatedUserName();
        }
        
        public System.Threading.Tasks.Task<string> GetAuthenticatedUserNameAsync() {
            return base.Channel.GetAuthenticatedUserNameAsync();
        }
        
        public ZentaNor.Client.Common.Contracts.Models.StampLocation GetStampLocation() {
            return base.Channel.GetStampLocation();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.StampLocation> GetStampLocationAsync() {
            return base.Channel.GetStampLocationAsync();
        }
        
        public void SaveConflictedStampLocation(string fullFileName, ZentaNor.Client.Common.Contracts.Models.StampLocation conflictedStampLocation) {
            base.Channel.SaveConflictedStampLocation(fullFileName, conflictedStampLocation);
        }
        
        public System.Threading.Tasks.Task SaveConflictedStampLocationAsync(string fullFileName, ZentaNor.Client.Common.Contracts.Models.StampLocation conflictedStampLocation) {
            return base.Channel.SaveConflictedStampLocationAsync(fullFileName, conflictedStampLocation);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand> Save(ZentaNor.Client.Common.Contracts.Models.SaveModel saveModel) {
            return base.Channel.Save(saveModel);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand>> SaveAsync(ZentaNor.Client.Common.Contracts.Models.SaveModel saveModel) {
            return base.Channel.SaveAsync(saveModel);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult UpdateDocumentPermissions(string envelopeId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions, System.Nullable<bool> freezeAcl) {
            return base.Channel.UpdateDocumentPermissions(envelopeId, permissions, freezeAcl);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> UpdateDocumentPermissionsAsync(string envelopeId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions, System.Nullable<bool> freezeAcl) {
            return base.Channel.UpdateDocumentPermissionsAsync(envelopeId, permissions, freezeAcl);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult UpdateContainerPermissions(string cabinetId, string containerId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions) {
            return base.Channel.UpdateContainerPermissions(cabinetId, containerId, permissions);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> UpdateContainerPermissionsAsync(string cabinetId, string containerId, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission> permissions) {
            return base.Channel.UpdateContainerPermissionsAsync(cabinetId, containerId, permissions);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand> SaveContent(ZentaNor.Client.Common.Contracts.Models.SaveModel model) {
            return base.Channel.SaveContent(model);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand>> SaveContentAsync(ZentaNor.Client.Common.Contracts.Models.SaveModel model) {
            return base.Channel.SaveContentAsync(model);
        }
        
        public System.Tuple<string, bool> SearchDocumentsByIdentifiersUrl(System.Collections.Generic.List<string> identifiers) {
            return base.Channel.SearchDocumentsByIdentifiersUrl(identifiers);
        }
        
        public System.Threading.Tasks.Task<System.Tuple<string, bool>> SearchDocumentsByIdentifiersUrlAsync(System.Collections.Generic.List<string> identifiers) {
            return base.Channel.SearchDocumentsByIdentifiersUrlAsync(identifiers);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata> GetMetadata(string cabinet, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentAttribute> attributes) {
            return base.Channel.GetMetadata(cabinet, attributes);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata>> GetMetadataAsync(string cabinet, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentAttribute> attributes) {
            return base.Channel.GetMetadataAsync(cabinet, attributes);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetQueryContent(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId) {
            return base.Channel.GetQueryContent(storageItem, documentTypeFilter, loadEmailAttributes, foldersOnly, sortingInfo, skipToken, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetQueryContentAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId) {
            return base.Channel.GetQueryContentAsync(storageItem, documentTypeFilter, loadEmailAttributes, foldersOnly, sortingInfo, skipToken, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionList> GetVersionsList(string id, string operationId) {
            return base.Channel.GetVersionsList(id, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdVersionList>> GetVersionsListAsync(string id, string operationId) {
            return base.Channel.GetVersionsListAsync(id, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat> SetOfficialVersion(string id, int version) {
            return base.Channel.SetOfficialVersion(id, version);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat>> SetOfficialVersionAsync(string id, int version) {
            return base.Channel.SetOfficialVersionAsync(id, version);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName) {
            return base.Channel.UpdateVersionInfo(documentId, versionNumber, description, versionName);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat>> UpdateVersionInfoAsync(string documentId, int versionNumber, string description, string versionName) {
            return base.Channel.UpdateVersionInfoAsync(documentId, versionNumber, description, versionName);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo> Promote(string id, int latestVersionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes) {
            return base.Channel.Promote(id, latestVersionNumber, optionalAttributes);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo>> PromoteAsync(string id, int latestVersionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes) {
            return base.Channel.PromoteAsync(id, latestVersionNumber, optionalAttributes);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo> Demote(string id, int latestVersionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes) {
            return base.Channel.Demote(id, latestVersionNumber, optionalAttributes);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.DocumentInfo>> DemoteAsync(string id, int latestVersionNumber, System.Collections.Generic.List<ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes> optionalAttributes) {
            return base.Channel.DemoteAsync(id, latestVersionNumber, optionalAttributes);
        }
        
        public bool IsFileExistsInDatabase(string fullFileName) {
            return base.Channel.IsFileExistsInDatabase(fullFileName);
        }
        
        public System.Threading.Tasks.Task<bool> IsFileExistsInDatabaseAsync(string fullFileName) {
            return base.Channel.IsFileExistsInDatabaseAsync(fullFileName);
        }
        
        public void UpdateRecentLocation(ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo item, string operationId) {
            base.Channel.UpdateRecentLocation(item, operationId);
        }
        
        public System.Threading.Tasks.Task UpdateRecentLocationAsync(ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo item, string operationId) {
            return base.Channel.UpdateRecentLocationAsync(item, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>> GetRecentLocations() {
            return base.Channel.GetRecentLocations();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>>> GetRecentLocationsAsync() {
            return base.Channel.GetRecentLocationsAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress) {
            return base.Channel.GetSuggestiveRecentLocationsForEmailAddress(emailAddress);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>>> GetSuggestiveRecentLocationsForEmailAddressAsync(string emailAddress) {
            return base.Channel.GetSuggestiveRecentLocationsForEmailAddressAsync(emailAddress);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId) {
            return base.Channel.GetLocationRetainedAttributes(emailAddress, locationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate>> GetLocationRetainedAttributesAsync(string emailAddress, string locationId) {
            return base.Channel.GetLocationRetainedAttributesAsync(emailAddress, locationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttributeValue> workspaceAttributes, string cabinetId) {
            return base.Channel.GetLastSuggestedWorkspace(emailAddress, workspaceAttributes, cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo>> GetLastSuggestedWorkspaceAsync(string emailAddress, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttributeValue> workspaceAttributes, string cabinetId) {
            return base.Channel.GetLastSuggestedWorkspaceAsync(emailAddress, workspaceAttributes, cabinetId);
        }
        
        public void UpdateSuggestiveRecentLocation(ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress) {
            base.Channel.UpdateSuggestiveRecentLocation(recentLocationInfo, saveLocationWithProfile, emailAddress);
        }
        
        public System.Threading.Tasks.Task UpdateSuggestiveRecentLocationAsync(ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress) {
            return base.Channel.UpdateSuggestiveRecentLocationAsync(recentLocationInfo, saveLocationWithProfile, emailAddress);
        }
        
        public void DeleteSuggestedRecentLocation(string id) {
            base.Channel.DeleteSuggestedRecentLocation(id);
        }
        
        public System.Threading.Tasks.Task DeleteSuggestedRecentLocationAsync(string id) {
            return base.Channel.DeleteSuggestedRecentLocationAsync(id);
        }
        
        public void SaveRecentProfileTemplate(ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate profileTemplate, string cabinetId) {
            base.Channel.SaveRecentProfileTemplate(profileTemplate, cabinetId);
        }
        
        public System.Threading.Tasks.Task SaveRecentProfileTemplateAsync(ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate profileTemplate, string cabinetId) {
            return base.Channel.SaveRecentProfileTemplateAsync(profileTemplate, cabinetId);
        }
        
        public ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate GetRecentProfileTemplate(string cabinetId) {
            return base.Channel.GetRecentProfileTemplate(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V1.NdProfileTemplate> GetRecentProfileTemplateAsync(string cabinetId) {
            return base.Channel.GetRecentProfileTemplateAsync(cabinetId);
        }
        
        public void UpdateWriteTimeTicks(string localFileName, long writeTicks) {
            base.Channel.UpdateWriteTimeTicks(localFileName, writeTicks);
        }
        
        public System.Threading.Tasks.Task UpdateWriteTimeTicksAsync(string localFileName, long writeTicks) {
            return base.Channel.UpdateWriteTimeTicksAsync(localFileName, writeTicks);
        }
        
        public void UpdateAccessedTimeTicks(string localFileName, long accessedTicks) {
            base.Channel.UpdateAccessedTimeTicks(localFileName, accessedTicks);
        }
        
        public System.Threading.Tasks.Task UpdateAccessedTimeTicksAsync(string localFileName, long accessedTicks) {
            return base.Channel.UpdateAccessedTimeTicksAsync(localFileName, accessedTicks);
        }
        
        public void SaveDialogViewProperties(string viewTypeName, ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters dialogVisualParameters) {
            base.Channel.SaveDialogViewProperties(viewTypeName, dialogVisualParameters);
        }
        
        public System.Threading.Tasks.Task SaveDialogViewPropertiesAsync(string viewTypeName, ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters dialogVisualParameters) {
            return base.Channel.SaveDialogViewPropertiesAsync(viewTypeName, dialogVisualParameters);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters LoadDialogViewProperties(string viewTypeName) {
            return base.Channel.LoadDialogViewProperties(viewTypeName);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters> LoadDialogViewPropertiesAsync(string viewTypeName) {
            return base.Channel.LoadDialogViewPropertiesAsync(viewTypeName);
        }
        
        public string GetBackupFolder() {
            return base.Channel.GetBackupFolder();
        }
        
        public System.Threading.Tasks.Task<string> GetBackupFolderAsync() {
            return base.Channel.GetBackupFolderAsync();
        }
        
        public string GetAttachmentsFolder() {
            return base.Channel.GetAttachmentsFolder();
        }
        
        public System.Threading.Tasks.Task<string> GetAttachmentsFolderAsync() {
            return base.Channel.GetAttachmentsFolderAsync();
        }
        
        public void ProcessDocumentClosure(string fileName, bool doUpload, bool raiseEvent, bool resetIndependentProcessLocker, bool forceDeleteFileAfterClosing, bool deleteIfUploadFailed, System.Nullable<int> previousOfficialVersion, bool setOfficialOnUpload, bool tryToWaitForFileUnlockingOnUpload) {
            base.Channel.ProcessDocumentClosure(fileName, doUpload, raiseEvent, resetIndependentProcessLocker, forceDeleteFileAfterClosing, deleteIfUploadFailed, previousOfficialVersion, setOfficialOnUpload, tryToWaitForFileUnlockingOnUpload);
        }
        
        public System.Threading.Tasks.Task ProcessDocumentClosureAsync(string fileName, bool doUpload, bool raiseEvent, bool resetIndependentProcessLocker, bool forceDeleteFileAfterClosing, bool deleteIfUploadFailed, System.Nullable<int> previousOfficialVersion, bool setOfficialOnUpload, bool tryToWaitForFileUnlockingOnUpload) {
            return base.Channel.ProcessDocumentClosureAsync(fileName, doUpload, raiseEvent, resetIndependentProcessLocker, forceDeleteFileAfterClosing, deleteIfUploadFailed, previousOfficialVersion, setOfficialOnUpload, tryToWaitForFileUnlockingOnUpload);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.DocumentAttachment>> GetAttachments(string id, string operationId) {
            return base.Channel.GetAttachments(id, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V2.DocumentAttachment>>> GetAttachmentsAsync(string id, string operationId) {
            return base.Channel.GetAttachmentsAsync(id, operationId);
        }
        
        public void OpenDocument(ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest request) {
            base.Channel.OpenDocument(request);
        }
        
        public System.Threading.Tasks.Task OpenDocumentAsync(ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest request) {
            return base.Channel.OpenDocumentAsync(request);
        }
        
        public void OpenDocuments(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest> requests) {
            base.Channel.OpenDocuments(requests);
        }
        
        public System.Threading.Tasks.Task OpenDocumentsAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest> requests) {
            return base.Channel.OpenDocumentsAsync(requests);
        }
        
        public void OpenReadOnlyAttachments(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest> attachmentRequests) {
            base.Channel.OpenReadOnlyAttachments(attachmentRequests);
        }
        
        public System.Threading.Tasks.Task OpenReadOnlyAttachmentsAsync(System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest> attachmentRequests) {
            return base.Channel.OpenReadOnlyAttachmentsAsync(attachmentRequests);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId) {
            return base.Channel.LoadAdvancedSearchProperties(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters>> LoadAdvancedSearchPropertiesAsync(string cabinetId) {
            return base.Channel.LoadAdvancedSearchPropertiesAsync(cabinetId);
        }
        
        public void SaveAdvancedSearchProperties(string cabinetId, ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters advancedSearchParameters) {
            base.Channel.SaveAdvancedSearchProperties(cabinetId, advancedSearchParameters);
        }
        
        public System.Threading.Tasks.Task SaveAdvancedSearchPropertiesAsync(string cabinetId, ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters advancedSearchParameters) {
            return base.Channel.SaveAdvancedSearchPropertiesAsync(cabinetId, advancedSearchParameters);
        }
        
        public void SetDefaultNavigationLocation(string navigationLocation) {
            base.Channel.SetDefaultNavigationLocation(navigationLocation);
        }
        
        public System.Threading.Tasks.Task SetDefaultNavigationLocationAsync(string navigationLocation) {
            return base.Channel.SetDefaultNavigationLocationAsync(navigationLocation);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<string> GetDefaultNavigationLocation() {
            return base.Channel.GetDefaultNavigationLocation();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetDefaultNavigationLocationAsync() {
            return base.Channel.GetDefaultNavigationLocationAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdCabinetSettings> GetCabinetSettings(string cabinetId) {
            return base.Channel.GetCabinetSettings(cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V1.NdCabinetSettings>> GetCabinetSettingsAsync(string cabinetId) {
            return base.Channel.GetCabinetSettingsAsync(cabinetId);
        }
        
        public string CreateUniqueAttachmentByNameAndSource(ZentaNor.Client.Common.Contracts.Models.CreateUniqueAttachmentRequest request) {
            return base.Channel.CreateUniqueAttachmentByNameAndSource(request);
        }
        
        public System.Threading.Tasks.Task<string> CreateUniqueAttachmentByNameAndSourceAsync(ZentaNor.Client.Common.Contracts.Models.CreateUniqueAttachmentRequest request) {
            return base.Channel.CreateUniqueAttachmentByNameAndSourceAsync(request);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<string> GetCurrentUserId() {
            return base.Channel.GetCurrentUserId();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<string>> GetCurrentUserIdAsync() {
            return base.Channel.GetCurrentUserIdAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.MembershipModel> GetMembership(string operationId) {
            return base.Channel.GetMembership(operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Rest.Contracts.Models.V2.MembershipModel>> GetMembershipAsync(string operationId) {
            return base.Channel.GetMembershipAsync(operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission>> GetItemPermissions(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo) {
            return base.Channel.GetItemPermissions(itemInfo);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Rest.Contracts.Models.V1.NdDocumentPermission>>> GetItemPermissionsAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo itemInfo) {
            return base.Channel.GetItemPermissionsAsync(itemInfo);
        }
        
        public void CancelOperation(string operationId) {
            base.Channel.CancelOperation(operationId);
        }
        
        public System.Threading.Tasks.Task CancelOperationAsync(string operationId) {
            return base.Channel.CancelOperationAsync(operationId);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.NavigationSettings GetNavigationSettings() {
            return base.Channel.GetNavigationSettings();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.NavigationSettings> GetNavigationSettingsAsync() {
            return base.Channel.GetNavigationSettingsAsync();
        }
        
        public void UpdateWorkspacesDefaultView(ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes workspaceViewType) {
            base.Channel.UpdateWorkspacesDefaultView(workspaceViewType);
        }
        
        public System.Threading.Tasks.Task UpdateWorkspacesDefaultViewAsync(ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes workspaceViewType) {
            return base.Channel.UpdateWorkspacesDefaultViewAsync(workspaceViewType);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>> GetWorkspaceContent(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes viewType, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId) {
            return base.Channel.GetWorkspaceContent(storageItem, documentTypeFilter, loadEmailAttributes, foldersOnly, viewType, sortingInfo, skipToken, operationId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Tuple<string, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>>>> GetWorkspaceContentAsync(ZentaNor.Client.Common.Contracts.Models.StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes viewType, ZentaNor.Client.Common.Contracts.Infrastructure.SortingInfo sortingInfo, string skipToken, string operationId) {
            return base.Channel.GetWorkspaceContentAsync(storageItem, documentTypeFilter, loadEmailAttributes, foldersOnly, viewType, sortingInfo, skipToken, operationId);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> CreateFolder(string folderName, ZentaNor.Client.Common.Contracts.Models.StorageItemInfo locationInfo, string cabinetId) {
            return base.Channel.CreateFolder(folderName, locationInfo, cabinetId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> CreateFolderAsync(string folderName, ZentaNor.Client.Common.Contracts.Models.StorageItemInfo locationInfo, string cabinetId) {
            return base.Channel.CreateFolderAsync(folderName, locationInfo, cabinetId);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.UserInfo GetAuthenticatedUserInfo() {
            return base.Channel.GetAuthenticatedUserInfo();
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.UserInfo> GetAuthenticatedUserInfoAsync() {
            return base.Channel.GetAuthenticatedUserInfoAsync();
        }
        
        public ZentaNor.Rest.Client.DTO.NdUserInfo GetUserInfo(System.Uri redirectUri, string clientId, string clientSecret) {
            return base.Channel.GetUserInfo(redirectUri, clientId, clientSecret);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Client.DTO.NdUserInfo> GetUserInfoAsync(System.Uri redirectUri, string clientId, string clientSecret) {
            return base.Channel.GetUserInfoAsync(redirectUri, clientId, clientSecret);
        }
        
        public string TryBuildWorkspaceNavigationPath(ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata metaData) {
            return base.Channel.TryBuildWorkspaceNavigationPath(metaData);
        }
        
        public System.Threading.Tasks.Task<string> TryBuildWorkspaceNavigationPathAsync(ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata metaData) {
            return base.Channel.TryBuildWorkspaceNavigationPathAsync(metaData);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult SetDocumentProfile(string id, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> attributes) {
            return base.Channel.SetDocumentProfile(id, attributes);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult> SetDocumentProfileAsync(string id, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.ProfileAttribute> attributes) {
            return base.Channel.SetDocumentProfileAsync(id, attributes);
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo> CreateDocumentCopy(ZentaNor.Client.Common.Contracts.Models.CopyDocumentRequestData copyDocumentRequestData) {
            return base.Channel.CreateDocumentCopy(copyDocumentRequestData);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<ZentaNor.Client.Common.Contracts.Models.StorageItemInfo>> CreateDocumentCopyAsync(ZentaNor.Client.Common.Contracts.Models.CopyDocumentRequestData copyDocumentRequestData) {
            return base.Channel.CreateDocumentCopyAsync(copyDocumentRequestData);
        }
        
        public void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName) {
            base.Channel.TryRunProcessDocumentClosureForCopiedDocument(originalFileName, copyFileName);
        }
        
        public System.Threading.Tasks.Task TryRunProcessDocumentClosureForCopiedDocumentAsync(string originalFileName, string copyFileName) {
            return base.Channel.TryRunProcessDocumentClosureForCopiedDocumentAsync(originalFileName, copyFileName);
        }
        
        public void SaveEmailLocationsMetadata(string emailId, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LocationModel> locationsMetadata, bool treatAsOutgoing) {
            base.Channel.SaveEmailLocationsMetadata(emailId, locationsMetadata, treatAsOutgoing);
        }
        
        public System.Threading.Tasks.Task SaveEmailLocationsMetadataAsync(string emailId, System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.LocationModel> locationsMetadata, bool treatAsOutgoing) {
            return base.Channel.SaveEmailLocationsMetadataAsync(emailId, locationsMetadata, treatAsOutgoing);
        }
        
        public ZentaNor.Client.Common.Contracts.Models.ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId) {
            return base.Channel.GetEmailLocationsMetadata(emailId);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Client.Common.Contracts.Models.ObtainEmailLocationsResult> GetEmailLocationsMetadataAsync(string emailId) {
            return base.Channel.GetEmailLocationsMetadataAsync(emailId);
        }
        
        public void DeleteEmailLocationsMetadata(string emailId) {
            base.Channel.DeleteEmailLocationsMetadata(emailId);
        }
        
        public System.Threading.Tasks.Task DeleteEmailLocationsMetadataAsync(string emailId) {
            return base.Channel.DeleteEmailLocationsMetadataAsync(emailId);
        }
        
        public bool GetPromptFileEmails() {
            return base.Channel.GetPromptFileEmails();
        }
        
        public System.Threading.Tasks.Task<bool> GetPromptFileEmailsAsync() {
            return base.Channel.GetPromptFileEmailsAsync();
        }
        
        public bool GetDeleteEmailsFromOutlook() {
            return base.Channel.GetDeleteEmailsFromOutlook();
        }
        
        public System.Threading.Tasks.Task<bool> GetDeleteEmailsFromOutlookAsync() {
            return base.Channel.GetDeleteEmailsFromOutlookAsync();
        }
        
        public void ShowUploadError(ZentaNor.Client.Common.Contracts.Models.UploadErrorModel uploadErrorModel) {
            base.Channel.ShowUploadError(uploadErrorModel);
        }
        
        public System.Threading.Tasks.Task ShowUploadErrorAsync(ZentaNor.Client.Common.Contracts.Models.UploadErrorModel uploadErrorModel) {
            return base.Channel.ShowUploadErrorAsync(uploadErrorModel);
        }
        
        public int GetMaxAllowedAttachmentNameLength() {
            return base.Channel.GetMaxAllowedAttachmentNameLength();
        }
        
        public System.Threading.Tasks.Task<int> GetMaxAllowedAttachmentNameLengthAsync() {
            return base.Channel.GetMaxAllowedAttachmentNameLengthAsync();
        }
        
        public ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.CustomProfileColumnInfo>> GetColumnsSettingForView(ZentaNor.Client.Common.Contracts.Models.CustomColumnsViewType customColumnsViewType, ZentaNor.Client.Common.Contracts.Models.VersionCustomColumnType versionCustomColumnType, bool includePathColumn) {
            return base.Channel.GetColumnsSettingForView(customColumnsViewType, versionCustomColumnType, includePathColumn);
        }
        
        public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.OperationResult<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.CustomProfileColumnInfo>>> GetColumnsSettingForViewAsync(ZentaNor.Client.Common.Contracts.Models.CustomColumnsViewType customColumnsViewType, ZentaNor.Client.Common.Contracts.Models.VersionCustomColumnType versionCustomColumnType, bool includePathColumn) {
            return base.Channel.GetColumnsSettingForViewAsync(customColumnsViewType, versionCustomColumnType, includePathColumn);
        }
        
        public System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.CustomProfileColumnInfo> GetDefaultColumnsForView(ZentaNor.Client.Common.Contracts.Models.CustomColumnsViewType customColumnsViewType, ZentaNor.Client.Common.Contracts.Models.VersionCustomColumnType versionCustomColumnType, bool includePathColumn) {
            return base.Channel.GetDefaultColumnsForView(customColumnsViewType, versionCustomColumnType, includePathColumn);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ZentaNor.Client.Common.Contracts.Models.CustomProfileColumnInfo>> GetDefaultColumnsForViewAsync(ZentaNor.Client.Common.Contracts.Models.CustomColumnsViewType customColumnsViewType, ZentaNor.Client.Common.Contracts.Models.VersionCustomColumnType versionCustomColumnType, bool includePathColumn) {
            return base.Channel.GetDefaultColumnsForViewAsync(customColumnsViewType, versionCustomColumnType, includePathColumn);
        }
        
        public string CreateUniqueFolderInAttachmentsFolder() {
            return base.Channel.CreateUniqueFolderInAttachmentsFolder();
        }
        
        public System.Threading.Tasks.Task<string> CreateUniqueFolderInAttachmentsFolderAsync() {
            return base.Channel.CreateUniqueFolderInAttachmentsFolderAsync();
        }
        
        public string CreateZipArchive(System.Collections.Generic.List<string> files, string archiveName) {
            return base.Channel.CreateZipArchive(files, archiveName);
        }
        
        public System.Threading.Tasks.Task<string> CreateZipArchiveAsync(System.Collections.Generic.List<string> files, string archiveName) {
            return base.Channel.CreateZipArchiveAsync(files, archiveName);
        }
        
        public bool GetShowExtOutlookFeatures() {
            return base.Channel.GetShowExtOutlookFeatures();
        }
        
        public System.Threading.Tasks.Task<bool> GetShowExtOutlookFeaturesAsync() {
            return base.Channel.GetShowExtOutlookFeaturesAsync();
        }
        
        public bool GetAllowFolderViewUpdate() {
            return base.Channel.GetAllowFolderViewUpdate();
        }
        
        public System.Threading.Tasks.Task<bool> GetAllowFolderViewUpdateAsync() {
            return base.Channel.GetAllowFolderViewUpdateAsync();
        }
    }
}
