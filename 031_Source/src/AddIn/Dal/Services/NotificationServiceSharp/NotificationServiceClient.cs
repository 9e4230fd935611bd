namespace ZentaNor.Client.AddIn.Dal.NotificationService {
    
    
    /// <summary>
    /// The client side of the client host's NotificationService (duplex: the host calls back through
    /// <see cref="INotificationServiceCallback"/>), as the service reference generates it.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class NotificationServiceClient : System.ServiceModel.DuplexClientBase<ZentaNor.Client.AddIn.Dal.NotificationService.INotificationService>, ZentaNor.Client.AddIn.Dal.NotificationService.INotificationService {
        
        public NotificationServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance, new System.ServiceModel.NetNamedPipeBinding(), new System.ServiceModel.EndpointAddress("net.pipe://localhost/")) {
        }
        
        public void SubscribeDocumentInfoUpdate() {
            base.Channel.SubscribeDocumentInfoUpdate();
        }
    }
}
