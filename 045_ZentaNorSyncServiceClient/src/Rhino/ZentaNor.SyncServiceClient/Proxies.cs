namespace ZentaNor.SyncServiceClient.NdSynchronizationService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NdSyncContextMenuItem", Namespace="http://schemas.datacontract.org/2004/07/ZentaNor.SyncClient.Common.Infrast" +
        "ructure.Models")]
    [System.SerializableAttribute()]
    public partial class NdSyncContextMenuItem : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ZentaNor.SyncServiceClient.NdSynchronizationService.NdSyncContextMenuActionType ActionTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CaptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsEnabledField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ZentaNor.SyncServiceClient.NdSynchronizationService.SyncItem[] RelatedSyncItemsField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ZentaNor.SyncServiceClient.NdSynchronizationService.NdSyncContextMenuActionType ActionType {
            get {
                return this.ActionTypeField;
            }
            set {
                if ((this.ActionTypeField.Equals(value) != true)) {
                    this.ActionTypeField = value;
                    this.RaisePropertyChanged("ActionType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Caption {
            get {
                return this.CaptionField;
            }
            set {
                if ((object.ReferenceEquals(this.CaptionField, value) != true)) {
                    this.CaptionField = value;
                    this.RaisePropertyChanged("Caption");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsEnabled {
            get {
                return this.IsEnabledField;
            }
            set {
                if ((this.IsEnabledField.Equals(value) != true)) {
                    this.IsEnabledField = value;
                    this.RaisePropertyChanged("IsEnabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ZentaNor.SyncServiceClient.NdSynchronizationService.SyncItem[] RelatedSyncItems {
            get {
                return this.RelatedSyncItemsField;
            }
            set {
                if ((object.ReferenceEquals(this.RelatedSyncItemsField, value) != true)) {
                    this.RelatedSyncItemsField = value;
                    this.RaisePropertyChanged("RelatedSyncItems");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SyncItem", Namespace="http://schemas.datacontract.org/2004/07/ZentaNor.SyncClient.Common.DAL.Mode" +
        "ls")]
    [System.SerializableAttribute()]
    public partial class SyncItem : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> CreationDateUtcField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<long> CreationDateUtcTicksField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EnvelopeIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IdentifierField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsContainerField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsLinkedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsSynchronizedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ItemHasTooLongNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> ItemsTooLongNameIteratorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid KeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime LastModifiedDateUtcField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long LastModifiedUtcTicksField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime LastUpdatedDateUtcField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long LastUpdatedUtcTicksField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LocalNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LocalPathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ZentaNor.SyncServiceClient.NdSynchronizationService.ModificationSourceEntity ModificationSourceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NdNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ParentContainerEnvelopeIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long SyncModField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> UnofficialVersionLastModifiedServerDateUtcField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> UnofficialVersionNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserIdField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> CreationDateUtc {
            get {
                return this.CreationDateUtcField;
            }
            set {
                if ((this.CreationDateUtcField.Equals(value) != true)) {
                    this.CreationDateUtcField = value;
                    this.RaisePropertyChanged("CreationDateUtc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> CreationDateUtcTicks {
            get {
                return this.CreationDateUtcTicksField;
            }
            set {
                if ((this.CreationDateUtcTicksField.Equals(value) != true)) {
                    this.CreationDateUtcTicksField = value;
                    this.RaisePropertyChanged("CreationDateUtcTicks");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EnvelopeId {
            get {
                return this.EnvelopeIdField;
            }
            set {
                if ((object.ReferenceEquals(this.EnvelopeIdField, value) != true)) {
                    this.EnvelopeIdField = value;
                    this.RaisePropertyChanged("EnvelopeId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Identifier {
            get {
                return this.IdentifierField;
            }
            set {
                if ((object.ReferenceEquals(this.IdentifierField, value) != true)) {
                    this.IdentifierField = value;
                    this.RaisePropertyChanged("Identifier");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsContainer {
            get {
                return this.IsContainerField;
            }
            set {
                if ((this.IsContainerField.Equals(value) != true)) {
                    this.IsContainerField = value;
                    this.RaisePropertyChanged("IsContainer");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsLinked {
            get {
                return this.IsLinkedField;
            }
            set {
                if ((this.IsLinkedField.Equals(value) != true)) {
                    this.IsLinkedField = value;
                    this.RaisePropertyChanged("IsLinked");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsSynchronized {
            get {
                return this.IsSynchronizedField;
            }
            set {
                if ((this.IsSynchronizedField.Equals(value) != true)) {
                    this.IsSynchronizedField = value;
                    this.RaisePropertyChanged("IsSynchronized");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ItemHasTooLongName {
            get {
                return this.ItemHasTooLongNameField;
            }
            set {
                if ((this.ItemHasTooLongNameField.Equals(value) != true)) {
                    this.ItemHasTooLongNameField = value;
                    this.RaisePropertyChanged("ItemHasTooLongName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ItemsTooLongNameIterator {
            get {
                return this.ItemsTooLongNameIteratorField;
            }
            set {
                if ((this.ItemsTooLongNameIteratorField.Equals(value) != true)) {
                    this.ItemsTooLongNameIteratorField = value;
                    this.RaisePropertyChanged("ItemsTooLongNameIterator");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Key {
            get {
                return this.KeyField;
            }
            set {
                if ((this.KeyField.Equals(value) != true)) {
                    this.KeyField = value;
                    this.RaisePropertyChanged("Key");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LastModifiedDateUtc {
            get {
                return this.LastModifiedDateUtcField;
            }
            set {
                if ((this.LastModifiedDateUtcField.Equals(value) != true)) {
                    this.LastModifiedDateUtcField = value;
                    this.RaisePropertyChanged("LastModifiedDateUtc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long LastModifiedUtcTicks {
            get {
                return this.LastModifiedUtcTicksField;
            }
            set {
                if ((this.LastModifiedUtcTicksField.Equals(value) != true)) {
                    this.LastModifiedUtcTicksField = value;
                    this.RaisePropertyChanged("LastModifiedUtcTicks");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LastUpdatedDateUtc {
            get {
                return this.LastUpdatedDateUtcField;
            }
            set {
                if ((this.LastUpdatedDateUtcField.Equals(value) != true)) {
                    this.LastUpdatedDateUtcField = value;
                    this.RaisePropertyChanged("LastUpdatedDateUtc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long LastUpdatedUtcTicks {
            get {
                return this.LastUpdatedUtcTicksField;
            }
            set {
                if ((this.LastUpdatedUtcTicksField.Equals(value) != true)) {
                    this.LastUpdatedUtcTicksField = value;
                    this.RaisePropertyChanged("LastUpdatedUtcTicks");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LocalName {
            get {
                return this.LocalNameField;
            }
            set {
                if ((object.ReferenceEquals(this.LocalNameField, value) != true)) {
                    this.LocalNameField = value;
                    this.RaisePropertyChanged("LocalName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LocalPath {
            get {
                return this.LocalPathField;
            }
            set {
                if ((object.ReferenceEquals(this.LocalPathField, value) != true)) {
                    this.LocalPathField = value;
                    this.RaisePropertyChanged("LocalPath");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ZentaNor.SyncServiceClient.NdSynchronizationService.ModificationSourceEntity ModificationSource {
            get {
                return this.ModificationSourceField;
            }
            set {
                if ((this.ModificationSourceField.Equals(value) != true)) {
                    this.ModificationSourceField = value;
                    this.RaisePropertyChanged("ModificationSource");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NdName {
            get {
                return this.NdNameField;
            }
            set {
                if ((object.ReferenceEquals(this.NdNameField, value) != true)) {
                    this.NdNameField = value;
                    this.RaisePropertyChanged("NdName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ParentContainerEnvelopeId {
            get {
                return this.ParentContainerEnvelopeIdField;
            }
            set {
                if ((object.ReferenceEquals(this.ParentContainerEnvelopeIdField, value) != true)) {
                    this.ParentContainerEnvelopeIdField = value;
                    this.RaisePropertyChanged("ParentContainerEnvelopeId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long SyncMod {
            get {
                return this.SyncModField;
            }
            set {
                if ((this.SyncModField.Equals(value) != true)) {
                    this.SyncModField = value;
                    this.RaisePropertyChanged("SyncMod");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> UnofficialVersionLastModifiedServerDateUtc {
            get {
                return this.UnofficialVersionLastModifiedServerDateUtcField;
            }
            set {
                if ((this.UnofficialVersionLastModifiedServerDateUtcField.Equals(value) != true)) {
                    this.UnofficialVersionLastModifiedServerDateUtcField = value;
                    this.RaisePropertyChanged("UnofficialVersionLastModifiedServerDateUtc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> UnofficialVersionNumber {
            get {
                return this.UnofficialVersionNumberField;
            }
            set {
                if ((this.UnofficialVersionNumberField.Equals(value) != true)) {
                    this.UnofficialVersionNumberField = value;
                    this.RaisePropertyChanged("UnofficialVersionNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserId {
            get {
                return this.UserIdField;
            }
            set {
                if ((object.ReferenceEquals(this.UserIdField, value) != true)) {
                    this.UserIdField = value;
                    this.RaisePropertyChanged("UserId");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class NdSynchronizationServiceClient : System.ServiceModel.ClientBase<ZentaNor.SyncServiceClient.NdSynchronizationService.INdSynchronizationService>, ZentaNor.SyncServiceClient.NdSynchronizationService.INdSynchronizationService {
        
        public NdSynchronizationServiceClient() {
        }
        
        public NdSynchronizationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NdSynchronizationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NdSynchronizationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NdSynchronizationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ZentaNor.SyncServiceClient.NdSynchronizationService.OverlayIconType GetOverlayIconType(string itemFullPath) {
            return base.Channel.GetOverlayIconType(itemFullPath);
        }
        
        public ZentaNor.SyncServiceClient.NdSynchronizationService.NdSyncContextMenuItem[] GetNdSyncContextMenuItems(string[] selectedItemsPaths) {
            return base.Channel.GetNdSyncContextMenuItems(selectedItemsPaths);
        }
        
        public void ExecuteContextMenuItemAction(ZentaNor.SyncServiceClient.NdSynchronizationService.NdSyncContextMenuItem ndSyncContextMenuItem) {
            base.Channel.ExecuteContextMenuItemAction(ndSyncContextMenuItem);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="NdSynchronizationService.INdSynchronizationService")]
    public interface INdSynchronizationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INdSynchronizationService/GetOverlayIconType", ReplyAction="http://tempuri.org/INdSynchronizationService/GetOverlayIconTypeResponse")]
        ZentaNor.SyncServiceClient.NdSynchronizationService.OverlayIconType GetOverlayIconType(string itemFullPath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INdSynchronizationService/GetNdSyncContextMenuItems", ReplyAction="http://tempuri.org/INdSynchronizationService/GetNdSyncContextMenuItemsResponse")]
        ZentaNor.SyncServiceClient.NdSynchronizationService.NdSyncContextMenuItem[] GetNdSyncContextMenuItems(string[] selectedItemsPaths);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INdSynchronizationService/ExecuteContextMenuItemAction", ReplyAction="http://tempuri.org/INdSynchronizationService/ExecuteContextMenuItemActionResponse")]
        void ExecuteContextMenuItemAction(ZentaNor.SyncServiceClient.NdSynchronizationService.NdSyncContextMenuItem ndSyncContextMenuItem);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ModificationSourceEntity", Namespace="http://schemas.datacontract.org/2004/07/ZentaNor.SyncClient.Common.DAL.Mode" +
        "ls")]
    public enum ModificationSourceEntity {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PullSync = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PushSync = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NdSyncContextMenuActionType", Namespace="http://schemas.datacontract.org/2004/07/ZentaNor.SyncClient.Common.Infrast" +
        "ructure.Models")]
    public enum NdSyncContextMenuActionType {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Login = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GetItemLink = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ShowContainerOnWeb = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ShowDocumentUsingInlineViewerOnWeb = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CheckInDocument = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CheckOutDocument = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SyncItemNow = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CreateNewVersion = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Delete = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LongNameRename = 9,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OverlayIconType", Namespace="http://schemas.datacontract.org/2004/07/ZentaNor.SyncClient.Common.Infrastru" +
        "cture.Models")]
    public enum OverlayIconType {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Synced = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSynced = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ContainerSyncedLimit = 3,
    }
}
