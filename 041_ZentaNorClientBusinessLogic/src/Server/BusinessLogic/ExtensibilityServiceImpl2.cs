/*
 * Exposes a second set of document operations (check-in, check-out, download, profile edits,
 * import, save, token and document-info queries) by forwarding each call to an injected proxy,
 * while the base service supplies the first-generation surface. Most operations come as a pair: a
 * void method that starts the work and a Check...Result method that reads the outcome back from
 * the proxy, with a matching result event as another route. The class holds no state beyond the
 * proxy reference, so results and event subscriptions live in the proxy. SetAuthorizationContext
 * hands the same context to both the base and the proxy.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using IExtensibilityProvider = ZentaNor.Client.Common.Contracts.Interfaces.IExtensibilityProvider;
using IAuthorizationContext = ZentaNor.Client.COM.Interfaces.IAuthorizationContext;

namespace ZentaNor.Client.BusinessLogic
{
    public class ExtensibilityServiceImpl2 : ExtensibilityServiceImpl, IExtensibilityServiceImpl2, IExtensibilityService2
    {
        /// <summary>
        /// Every 2-suffixed member of this class delegates to this proxy; it is assigned once in
        /// the constructor and never replaced.
        /// </summary>
        private readonly IExtensibilityServiceProxy2 extensibilityProvider2;

        /// <summary>
        /// The first provider goes to the base class and the proxy serves the 2-suffixed members;
        /// neither is checked for null here, so a null proxy shows up only when a forwarded member
        /// is first used.
        /// </summary>
        public ExtensibilityServiceImpl2(IExtensibilityProvider extensibilityProvider,
            IExtensibilityServiceProxy2 extensibilityProvider2)
            : base(extensibilityProvider)
        {
            this.extensibilityProvider2 = extensibilityProvider2;
        }

        /// <summary>
        /// The base is updated first, then the proxy, so if the base call throws the proxy keeps
        /// its previous context.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
           
                base.SetAuthorizationContext(context);
                extensibilityProvider2.SetAuthorizationContext(context); 
        }

        #region IExtensibilityProvider2

        /// <summary>
        /// Starts a check-in and returns nothing; the raiseEvent, addToRecents and autoLogin flags
        /// are passed on unchanged and in the same order.
        /// </summary>
        public void Checkin2(string fileName, bool uploadChanges, bool raiseEvent = true, bool addToRecents = true,
            bool autoLogin = true)
        {
          
                extensibilityProvider2.Checkin2(fileName, uploadChanges, raiseEvent, addToRecents, autoLogin);
          
        }

        public IGetDocumentInfoResult GetDocumentInfo(string fullFileName, bool addNavigationPath)
        {
        
                return extensibilityProvider2.GetDocumentInfo(fullFileName, addNavigationPath);
            
        }

        /// <summary>
        /// Forwarded with no argument, so which tokens count as actual is decided entirely by the
        /// proxy.
        /// </summary>
        public IExtensibilityTokensInfo GetActualTokens()
        {
            return extensibilityProvider2.GetActualTokens();
           
        }

        /// <summary>
        /// Takes no identifier, so which check-in this reports is decided by the proxy, not by this
        /// class.
        /// </summary>
        public ICheckInResult CheckCheckIn2Result()
        {
         
                return extensibilityProvider2.CheckCheckIn2Result();
           
        }

        /// <summary>
        /// The version arrives as a loosely typed object defaulting to null;
        /// ComDataHelper.CheckVersion converts it before forwarding, so any conversion rule or
        /// rejection of bad input lives in that helper.
        /// </summary>
        public void Checkout2(string id, object version = null, bool raiseEvent = true, bool addToRecents = true)
        {
       
                var ver = ComDataHelper.CheckVersion(version);
                extensibilityProvider2.Checkout2(id, ver, raiseEvent, addToRecents);
          
        }

        public ICheckOutResult CheckCheckOut2Result()
        {

                return extensibilityProvider2.CheckCheckOut2Result();
          
        }

        /// <summary>
        /// Same version handling as Checkout2; here the flags come as addToRecents then raiseEvent,
        /// and they are forwarded in that declared order.
        /// </summary>
        public void Download2(string localFolderPath, string docId, object version = null, bool addToRecents = true,
            bool raiseEvent = true)
        {
        
                var ver = ComDataHelper.CheckVersion(version);
                extensibilityProvider2.Download2(localFolderPath, docId, ver, addToRecents, raiseEvent);
            
        }

        public IDownloadResult CheckDownload2Result()
        {
         
                return extensibilityProvider2.CheckDownload2Result();
           
        }

        /// <summary>
        /// The attribute collection is passed to the proxy as received, with no copy or validation
        /// here.
        /// </summary>
        public void EditProfile2(string docId, IProfileAttributesCollection attributes, bool raiseEvent = true)
        {
          
                extensibilityProvider2.EditProfile2(docId, attributes, raiseEvent);
          
        }

        public IEditProfileResult CheckEditProfile2Result()
        {
          
                return extensibilityProvider2.CheckEditProfile2Result();
          
        }

        /// <summary>
        /// No handler list is kept here: add and remove go straight to the proxy's event, so a
        /// handler is detached only by removing the same delegate instance, and it fires whenever
        /// the proxy raises the event.
        /// </summary>
        public event EditProfileEventHandler EditProfile2ResultEvent
        {
            add
            {
          
                    extensibilityProvider2.EditProfile2ResultEvent += value;
             
            }
            remove
            {
            
                    extensibilityProvider2.EditProfile2ResultEvent -= value;
            
            }
        }

        /// <summary>
        /// Starts an import of the whole request collection; its completion is read through
        /// CheckDocumentsImportFinishedResult or the DocumentsImportFinished2Event and
        /// DocumentImported2Event events.
        /// </summary>
        public void Import2(IImportDocumentsRequestCollection importRequests, bool raiseEvent = true)
        {
        
                extensibilityProvider2.Import2(importRequests, raiseEvent);
         
        }

        public IDocumentsImportFinishedResult CheckDocumentsImportFinishedResult()
        {
      
                return extensibilityProvider2.CheckDocumentsImportFinishedResult();
          
        }

        public void Save2(string fullFilePath, bool addToRecents = true, bool autoLogin = true, bool raiseEvent = true)
        {
      
                extensibilityProvider2.Save2(fullFilePath, addToRecents, autoLogin, raiseEvent);
          
        }

        public ISaveResult CheckSave2Result()
        {
        
                return extensibilityProvider2.CheckSave2Result();
         
        }

        /// <summary>
        /// Forwarded like EditProfile2ResultEvent; it belongs with Checkout2 and
        /// CheckCheckOut2Result.
        /// </summary>
        public event ProcessDocumentEventHandler CheckOut2ResultEvent
        {
            add
            {
          
                    extensibilityProvider2.CheckOut2ResultEvent += value;
               
            }
            remove
            {
             
                    extensibilityProvider2.CheckOut2ResultEvent -= value;
               
            }
        }

        public event DownloadResultEventHandler Download2ResultEvent
        {
            add
            {
         
                    extensibilityProvider2.Download2ResultEvent += value;
             
            }
            remove
            {
             
                    extensibilityProvider2.Download2ResultEvent -= value;
              
            }
        }

        public event CheckInResultEventHandler CheckIn2ResultEvent
        {
            add
            {
       
                    extensibilityProvider2.CheckIn2ResultEvent += value;
             
            }
            remove
            {
             
                    extensibilityProvider2.CheckIn2ResultEvent -= value;
            
            }
        }

        public event DocumentsImportFinishedEventHandler DocumentsImportFinished2Event
        {
            add
            {
          
                    extensibilityProvider2.DocumentsImportFinished2Event += value;
              
            }
            remove
            {
     
                    extensibilityProvider2.DocumentsImportFinished2Event -= value;
              
            }
        }

        /// <summary>
        /// Unlike the other events, its name carries no Result suffix; its accessors forward to the
        /// proxy in the same way as the others.
        /// </summary>
        public event DocumentImportedEventHandler DocumentImported2Event
        {
            add
            {
               
                    extensibilityProvider2.DocumentImported2Event += value;
               
            }
            remove
            {
               
                    extensibilityProvider2.DocumentImported2Event -= value;
             
            }
        }

        /// <summary>
        /// Last forwarded event, paired with Save2 and CheckSave2Result; removal again depends on
        /// passing the same delegate that was added.
        /// </summary>
        public event SaveResultEventHandler Save2ResultEvent
        {
            add
            {
        
                    extensibilityProvider2.Save2ResultEvent += value;
             
            }
            remove
            {
           
                    extensibilityProvider2.Save2ResultEvent -= value;
              
            }
        }

        #endregion

    }
}
