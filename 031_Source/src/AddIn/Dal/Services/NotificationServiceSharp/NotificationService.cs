namespace ZentaNor.Client.AddIn.Dal.NotificationService {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="NotificationService.INotificationService", CallbackContract=typeof(ZentaNor.Client.AddIn.Dal.NotificationService.INotificationServiceCallback))]
    public interface INotificationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INotificationService/SubscribeDocumentInfoUpdate", ReplyAction="http://tempuri.org/INotificationService/SubscribeDocumentInfoUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ZentaNor.Client.Common.Contracts.Models.EchoingServiceFault), Action="http://tempuri.org/INotificationService/SubscribeDocumentInfoUpdateEchoingServiceFaultF" +
            "ault", Name="EchoingServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ZentaNor.Client.Common.Contracts.Mode" +
            "ls")]
        void SubscribeDocumentInfoUpdate();
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface INotificationServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INotificationService/MoveTo", ReplyAction="http://tempuri.org/INotificationService/MoveToResponse")]
        bool MoveTo(string localFileName, string newFileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INotificationService/LoginStatusChanged", ReplyAction="http://tempuri.org/INotificationService/LoginStatusChangedResponse")]
        void LoginStatusChanged(bool loginState);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INotificationService/DocumentUploaded", ReplyAction="http://tempuri.org/INotificationService/DocumentUploadedResponse")]
        void DocumentUploaded(ZentaNor.Client.Common.Contracts.Models.Messages.DocumentUploadedMessage message);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INotificationService/OfflineModeChanged", ReplyAction="http://tempuri.org/INotificationService/OfflineModeChangedResponse")]
        void OfflineModeChanged(ZentaNor.Client.Common.Contracts.Models.Messages.OfflineModeChangedMessage message);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INotificationService/InternetConnectionStateChanged", ReplyAction="http://tempuri.org/INotificationService/InternetConnectionStateChangedResponse")]
        void InternetConnectionStateChanged(ZentaNor.Client.Common.Contracts.Models.Messages.SystemInternetConnectionStateChangedMessage message);
    }
}
