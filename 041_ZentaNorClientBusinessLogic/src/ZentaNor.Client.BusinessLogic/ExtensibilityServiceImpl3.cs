/*
 * Extends the level-2 extensibility service with deleted-shell checks and document info lookups.
 * Each call is passed straight to the injected level-3 proxy, with no checks or changes here. The
 * authorization context goes through the base class first and reaches that proxy second.
 */
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;
using System.Reactive.Subjects;

namespace ZentaNor.Client.BusinessLogic
{
    public class ExtensibilityServiceImpl3 : ExtensibilityServiceImpl2, IExtensibilityServiceImpl3
    {
        /// <summary>
        /// Set once in the constructor and used by every member this class adds; nothing here
        /// checks it for null.
        /// </summary>
        private readonly IExtensibilityServiceProxy3 extensibilityProvider3;

        public ExtensibilityServiceImpl3(IExtensibilityProvider extensibilityProvider, IExtensibilityServiceProxy2 extensibilityServiceProxy2, IExtensibilityServiceProxy3 extensibilityServiceProxy3)
            : base(extensibilityProvider, extensibilityServiceProxy2)
        {
            extensibilityProvider3 = extensibilityServiceProxy3;
        }

        /// <summary>
        /// Impl4 and Impl5 call this override through base, so one call at the top level sets the
        /// context on the base levels first and on this proxy next.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            extensibilityProvider3.SetAuthorizationContext(context);
        }


        public IGetDocumentInfoResult2 GetDocumentInfo2(string fullFileName)
        {
            return extensibilityProvider3.GetDocumentInfo2(fullFileName);
        }

        /// <summary>
        /// Handlers are added to and removed from the proxy's own event, so the proxy holds the
        /// subscriber list and raises the event; this class keeps no copy.
        /// </summary>
        public event DocumentDeletedShellEventHandler DocumentDeletedShellEvent
        {
            add => extensibilityProvider3.DocumentDeletedShellEvent += value;
            remove => extensibilityProvider3.DocumentDeletedShellEvent -= value;
        }

        /// <summary>
        /// Returns nothing: the call goes to the proxy and no result is read back here.
        /// </summary>
        public void CheckDeletedShellAsync(string fileName)
        {
            extensibilityProvider3.CheckDeletedShellAsync(fileName);
        }

        public bool CheckDeletedShell(string fileName)
        {
            return extensibilityProvider3.CheckDeletedShell(fileName);
        }

        public IDeletedShellResult CheckDeletedShellResult()
        {
            return extensibilityProvider3.CheckDeletedShellResult();
        }

    }
}
