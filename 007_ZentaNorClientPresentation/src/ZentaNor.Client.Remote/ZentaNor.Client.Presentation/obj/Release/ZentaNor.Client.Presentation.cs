/*
 * Wires a tray icon to view-model commands, shows balloon tips through a lazily built tray icon,
 * and gates login attempts behind a shared event while counting the callers waiting on it. An Rx
 * exception handler sends scheduler, ReactiveUI and app-domain errors to one logger and falls back
 * to a message box when logging fails. Smaller types carry address-bar and navigation data, pick
 * an initial save extension, walk up the WPF visual tree, and register item-content providers in
 * the SimpleInjector container. The presenter and the adapter share the NotifyIcon instance: the
 * presenter subscribes to its events, and the adapter creates it and shows messages on it.
 */
namespace ZentaNor.Client {
    /// <summary>
    /// NotificationAreaPresenter
    /// </summary>
    public class NotificationAreaPresenter
    {
        
        private ZentaNor.Client.Presentation.ViewModels.NotifyViewModel notifyViewModel;
        
        private ZentaNor.Client.Presentation.INotifyIconAdapter notifyIconAdapter;
        
        public NotificationAreaPresenter(ZentaNor.Client.Presentation.ViewModels.NotifyViewModel notifyViewModel, ZentaNor.Client.Presentation.INotifyIconAdapter notifyIconAdapter)
        {
            this.notifyViewModel = notifyViewModel;
            this.notifyIconAdapter = notifyIconAdapter;
        }
        
        /// <summary>
        /// Initializes the notification-area window first, then subscribes the three icon events.
        /// Call it once: a second call subscribes each handler again, so each click would run the
        /// command twice.
        /// </summary>
        public void StartNotificationAreaPresenter()
        {
            this.notifyViewModel.InitializeNotificationAreaWindow();
            this.notifyIconAdapter.NotifyIcon.BalloonTipClicked += this.NotificationIconBalloonTipClicked;
            this.notifyIconAdapter.NotifyIcon.MouseClick += this.NotificationIconMouseClick;
            this.notifyIconAdapter.NotifyIcon.MouseDoubleClick += this.NotificationIconMouseDoubleClick;
        }
        
        /// <summary>
        /// Counterpart to StartNotificationAreaPresenter: it releases the view-model resources and
        /// removes the same three handlers, so the icon's event lists stop holding this presenter.
        /// </summary>
        public void UnsubscribeTrayIconEvents()
        {
            this.notifyViewModel.ReleaseResources();
            this.notifyIconAdapter.NotifyIcon.BalloonTipClicked -= this.NotificationIconBalloonTipClicked;
            this.notifyIconAdapter.NotifyIcon.MouseClick -= this.NotificationIconMouseClick;
            this.notifyIconAdapter.NotifyIcon.MouseDoubleClick -= this.NotificationIconMouseDoubleClick;
        }
        
        /// <summary>
        /// Single and double clicks share this path, so both run the same show command with a null
        /// parameter.
        /// </summary>
        private void ShowNotificationArea()
        {
            notifyViewModel.ShowNotificationAreaCommand.Execute(null);
        }
        
        private void NotificationIconMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.ShowNotificationArea();
        }
        
        private void NotificationIconMouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.ShowNotificationArea();
        }
        
        /// <summary>
        /// Balloon clicks use a separate command from plain icon clicks, so the view model can tell
        /// the two entry points apart.
        /// </summary>
        private void NotificationIconBalloonTipClicked(object sender, System.EventArgs e)
        {
            notifyViewModel.ShowNotificationAreaFromBaloonCommand.Execute(null);
        }
    }
}

namespace ZentaNor.Client.Presentation {

    /// <summary>
    /// Holds the outcome of an address-bar load: an Exception, or the loaded items with their
    /// cabinet and selected item. Nothing here forces only one of the two to be set.
    /// </summary>
    public class AddressBarLoadingResult {
    
        public System.Exception Exception { get; set; }
    
        public System.Collections.Generic.List<ZentaNor.Client.Presentation.ViewModels.AddressBarItemViewModel> AddressBarItems { get; set; }
                                                                                                                                         
        public ZentaNor.Client.Common.Contracts.Models.CabinetInfo CabinetInfo { get; set; }
    
        public ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation.ItemViewModel SelectedItemViewModel { get; set; }
    }
}

namespace ZentaNor.Client.Presentation {
    using System;
    
    
    /// <summary>
    /// ErrorNotificationBase
    /// </summary>
    public class ErrorNotificationBase
    {
        
        /// <summary>
        /// Both dependencies come from the constructor and are never replaced; derived types reach
        /// them only through OnErrorNotification.
        /// </summary>
        private readonly ZentaNor.Client.Common.Contracts.Interfaces.IMessageProvider messageProvider;
        
        private readonly ZentaNor.Client.Common.Contracts.Interfaces.IInternetConnectionAdapter InternetConnectionAdapter;
        
        public ErrorNotificationBase(ZentaNor.Client.Common.Contracts.Interfaces.IMessageProvider messageProvider, ZentaNor.Client.Common.Contracts.Interfaces.IInternetConnectionAdapter InternetConnectionAdapter)
        {
            this.messageProvider = messageProvider;
            this.InternetConnectionAdapter = InternetConnectionAdapter;
        }
        
        /// <summary>
        /// Asks the helper for a connection-issue text for this message and shows it as an
        /// auto-closing error with retry off. A null, empty or whitespace result shows nothing.
        /// </summary>
        protected void OnErrorNotification(ZentaNor.Client.Common.Contracts.Models.Messages.ErrorNotificationOrConnectionIssueMessage message)
        {
            string connectionIssueErrorMessage = ZentaNor.Client.Common.Helpers.ConnectionIssueMessageHelper.GetConnectionIssueErrorMessage(this.InternetConnectionAdapter, message);
            if (!String.IsNullOrWhiteSpace(connectionIssueErrorMessage))
            {
                var autoclose = true;
                var canRetryRequest = false;
                this.messageProvider.ShowError(connectionIssueErrorMessage, autoclose, canRetryRequest);
            }
        }
    }
}

namespace ZentaNor.Client.Presentation {
    
    
    /// <summary>
    /// ExtensibilityMessageProvider
    /// </summary>
    public class ExtensibilityMessageProvider : ZentaNor.Client.Presentation.MessageProvider
    {
        
        /// <summary>
        /// Behaves like the base MessageProvider, with IsExtensibility switched on at construction.
        /// </summary>
        public ExtensibilityMessageProvider(ZentaNor.Client.Common.Contracts.Interfaces.IDialogFactory dialogFactory, ZentaNor.IoC.Interfaces.IInjectionContainer container) : 
                base(dialogFactory, container)
        {
            this.IsExtensibility = true;
        }
    }
}

namespace ZentaNor.Client.Presentation {
    using System.Linq;
    
    
    /// <summary>
    /// ItemContentModule
    /// </summary>
    public class ItemContentModule : ZentaNor.IoC.SimpleInjector.BaseSimpleInjectorModule
    {
        
        public ItemContentModule(ZentaNor.IoC.SimpleInjector.ISimpleInjectorRegistrationFactory registrationsFactory) : 
                base(registrationsFactory)
        {
        }
        
        /// <summary>
        /// Virtual, so a derived module can change the list. The directory-content and
        /// navigation-content providers are singletons, so every resolve shares one instance of
        /// each. The open generic content-loading strategy type is transient, so each resolve
        /// creates a new one.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerable<ZentaNor.IoC.Interfaces.IRegistration> GetContentProviders()
        {
            return (new System.Collections.Generic.List<ZentaNor.IoC.Interfaces.IRegistration>() {
                    base.RegistrationsFactory.TypeRegistration<ZentaNor.Client.Presentation.ViewModels.ItemContent.IItemContentProvider<ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent.DirectoryContentItemViewModel>, ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent.DirectoryContentProvider>(global::SimpleInjector.Lifestyle.Singleton),
                    base.RegistrationsFactory.TypeRegistration<ZentaNor.Client.Presentation.ViewModels.ItemContent.IItemContentProvider<ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation.ItemViewModel>, ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation.NavigationContentProvider>(global::SimpleInjector.Lifestyle.Singleton),
                    base.RegistrationsFactory.TypeRegistration(typeof(ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies.IContentLoadingStrategy<>), typeof(ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies.IContentLoadingStrategy<>), global::SimpleInjector.Lifestyle.Transient)});
        }
        
        /// <summary>
        /// The module's whole registration set is the content-provider list, copied into a List to
        /// satisfy ICollection.
        /// </summary>
        public override System.Collections.Generic.ICollection<ZentaNor.IoC.Interfaces.IRegistration> GetRegistrations()
        {
            return this.GetContentProviders().ToList();
        }
    }
}

namespace ZentaNor.Client.Presentation {
    using ZentaNor.Client.Common.Infrastructure;
    
    
    /// <summary>
    /// LoginProcessLockersInfo
    /// </summary>
    public class LoginProcessLockersInfo : System.IDisposable
    {
        
        /// <summary>
        /// Gate for the login process itself. It is private, unlike LoginFormLocker, so only
        /// EnterLoginProcess and ExitLoginProcess open or close it.
        /// </summary>
        private readonly System.Threading.ManualResetEventSlim loginProcessLocker;
        
        /// <summary>
        /// Number of callers between EnterLoginProcess and ExitLoginProcess, including callers
        /// still blocked in Wait. It is read and written only under pendingProcessLock.
        /// </summary>
        private int pendingProcessesCount;
        
        private readonly object pendingProcessLock = new object();
        
        /// <summary>
        /// initialState applies to both events: true lets the first EnterLoginProcess pass at once,
        /// and false blocks it until something calls Set.
        /// </summary>
        public LoginProcessLockersInfo(bool initialState)
        {
            this.loginProcessLocker = new System.Threading.ManualResetEventSlim(initialState);
            this.LoginFormLocker = new System.Threading.ManualResetEventSlim(initialState);
        }
        
        /// <summary>
        /// Exposed so callers can wait on or signal the login form on their own; this class only
        /// creates and disposes it.
        /// </summary>
        public System.Threading.ManualResetEventSlim LoginFormLocker { get; }
        
        public void EnterLoginProcess()
        {
            // The caller is counted before it blocks, so PendingProcessesCount includes threads
            // still waiting their turn.
            lock (this.pendingProcessLock)
            {
                this.pendingProcessesCount++;
            }
            
            // block current thread while login process is not finished
            this.loginProcessLocker.Wait();
            // prevent everyone to enter login process until the current one finish
            ZentaNor.Decorators.Extensions.ManualResetEventSlimExtensions.ResetIfSet(this.loginProcessLocker);
        }
        
        /// <summary>
        /// Must pair with each EnterLoginProcess, because the count drops here and the gate reopens
        /// for the next waiter.
        /// </summary>
        public void ExitLoginProcess()
        {
            lock (this.pendingProcessLock)
            {
                this.pendingProcessesCount--;
                // Example: with two callers entered, the first exit takes the count from 2 to 1
                // and keeps WasCanceledByUser; the second takes it to 0 and clears it to null. A
                // count pushed below zero by unmatched exits is clamped back to 0.
                if (this.pendingProcessesCount <= 0)
                {
                    this.pendingProcessesCount = 0;
                    this.WasCanceledByUser = null;
                }
            }
            
            // open login process for the next one in queue.
            this.loginProcessLocker.Set();
        }
        
        /// <summary>
        /// Shared answer for the current run of logins. It stays as set while any caller is pending
        /// and returns to null when the last one exits.
        /// </summary>
        public System.Nullable<bool> WasCanceledByUser { get; set; }
        
        public int PendingProcessesCount
        {
            get
            {
                // Read under the same lock as the updates, so it sees the latest value written by
                // EnterLoginProcess or ExitLoginProcess.
                lock (this.pendingProcessLock)
                {
                    return this.pendingProcessesCount;
                }
            }
        }
        
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes both events. Callers blocked in EnterLoginProcess or waiting on
            // LoginFormLocker must finish first, because waiting on a disposed
            // ManualResetEventSlim throws ObjectDisposedException.
            this.LoginFormLocker.Dispose();
            this.loginProcessLocker.Dispose();
        }
    }
}

namespace ZentaNor.Client.Presentation {
    using System;
    using ReactiveUI;
    using System.Reactive;
    using System.Reactive.Subjects;
    using System.Reactive.Concurrency;
    using System.Windows.Threading;
    using System.Windows;
    using System.Diagnostics;
    using System.Reactive.Linq;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// RxExceptionHandler
    /// </summary>
    public class RxExceptionHandler
    {
        
        private readonly ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger exceptionLogger;
        
        /// <summary>
        /// Captured at construction, so this handler must be built on the UI thread whose
        /// dispatcher Rx should use as its main-thread scheduler.
        /// </summary>
        private readonly Dispatcher dispatcher;
        
        public RxExceptionHandler(ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger exceptionLogger)
        {
            this.dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            this.exceptionLogger = exceptionLogger;
        }
        
        /// <summary>
        /// Call once at startup. It hooks app-domain unhandled exceptions, wraps the main-thread
        /// and task-pool schedulers with Catch so that failing scheduled work is logged, and points
        /// ReactiveUI's default error sink at the same logger. A second call would add another
        /// domain handler and wrap the task-pool scheduler twice.
        /// </summary>
        public void Initialize()
        {
            System.AppDomain.CurrentDomain.UnhandledException += this.CurrentDomainOnUnhandledException;
            RxApp.MainThreadScheduler = new DispatcherScheduler(this.dispatcher).Catch(new System.Func<System.Exception, bool>(this.OnSchedulerException));
            RxApp.TaskpoolScheduler = RxApp.TaskpoolScheduler.Catch(new System.Func<System.Exception, bool>(this.OnSchedulerException));
            RxApp.DefaultExceptionHandler = Observer.Create<System.Exception>(new System.Action<System.Exception>(this.OnUnhandledException));
            RxApp.SupportsRangeNotifications = false;
        }
        
        /// <summary>
        /// Breaks into an attached debugger first, then logs. If the logger itself throws, the
        /// message box shows the logger's error followed by the original exception, so both stay
        /// visible.
        /// </summary>
        private void OnUnhandledException(System.Exception exception)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            try
            {
                this.exceptionLogger.Handle(exception);
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + Environment.NewLine + exception, Presentation.Properties.Resources.ErrorDialogCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }
        
        /// <summary>
        /// ExceptionObject is typed as object; the as cast passes null on when it is not an
        /// Exception.
        /// </summary>
        private void CurrentDomainOnUnhandledException(object sender, System.UnhandledExceptionEventArgs args)
        {
            this.OnUnhandledException((args.ExceptionObject as System.Exception));
        }
        
        /// <summary>
        /// Returning true tells the Catch-wrapped scheduler that the exception is handled, so it is
        /// not rethrown on the scheduler thread.
        /// </summary>
        private bool OnSchedulerException(System.Exception exception)
        {
            this.OnUnhandledException(exception);

            return true;
        }
    }
}
namespace ZentaNor.Client.Presentation {
    using System;
    using System.Threading;
    using DecoratorAddin.Attributes;
    using System.Collections;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// ViewModelReactiveObject
    /// </summary>
    [IgnoreAttribute()]
    public abstract class ViewModelReactiveObject : ReactiveUI.ReactiveObject, ZentaNor.Client.Common.Contracts.Interfaces.IHierarchicalDisposable
    {
        
        /// <summary>
        /// Every view model starts with its own empty resource container, a place to collect
        /// disposables for release together.
        /// </summary>
        protected ViewModelReactiveObject()
        {
            this.ResourcesToRelease = new ZentaNor.Client.Common.Infrastructure.ResourceContainer();
        }
        
        public ZentaNor.Client.Common.Contracts.Interfaces.IResourceContainer ResourcesToRelease { get; }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
            // Overrides should call the base method, so the container and everything collected in
            // it are disposed.
            this.ResourcesToRelease.Dispose();
        }
    }
}

namespace ZentaNor.Client.Presentation {
    using System;
    using System.Windows;
    using System.Windows.Media;
    
    
    /// <summary>
    /// DependencyObjectExtensions
    /// </summary>
    public static class DependencyObjectExtensions
    {
        
        /// <summary>
        /// Walks up the visual tree one parent at a time, starting above child, and returns the
        /// nearest ancestor of type T, or null on reaching the root. The child itself is never
        /// returned, even when it is a T. Example: for a Button in a Grid in a Window,
        /// FindParent&lt;Window&gt; checks the Grid, then returns the Window.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) 
            where T : DependencyObject
        {
            DependencyObject parentObject = child;
            do
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
                
                if ((parentObject == null))
                {
                    return null;
                }
                
                var parent = (parentObject as T);
                if ((parent != null))
                {
                    return parent;
                }
            }
            while (true);
        }
    }
}

namespace ZentaNor.Client.Presentation {
    
    /// <summary>
    /// NotifyIconAdapter
    /// </summary>
    public class NotifyIconAdapter : INotifyIconAdapter
    {
        /// <summary>
        /// Balloon display time in milliseconds, passed to every ShowBalloonTip call.
        /// </summary>
        private const int NotificationTimeout = 3000;
        
        /// <summary>
        /// Name, extension and version label; for example, report, docx and 3 give "report.docx
        /// v.3".
        /// </summary>
        private const string DocumentVersionFormat = "{0}.{1} v.{2}";
        
        private const string DocumentNameFormat = "{0}.{1}";
        
        /// <summary>
        /// Replaces blank balloon text, because ShowBalloonTip throws on empty text.
        /// </summary>
        private const string EmptyLineWithSpace = " ";
        
        /// <summary>
        /// Pack URI of the tray icon, read through Application.GetResourceStream.
        /// </summary>
        private const string IconSourcePath = "pack://application:,,,/ZentaNor;component/Images/favicon.ico";
        
        private readonly ZentaNor.Client.Common.Contracts.Interfaces.IOfflineModeManager offlineModeManager;
        
        /// <summary>
        /// Lazy, so the tray icon is created and made visible on first use of NotifyIcon or a Show
        /// method rather than at construction. The default Lazy mode runs InitializeIcon at most
        /// once, even under concurrent first access.
        /// </summary>
        private System.Lazy<System.Windows.Forms.NotifyIcon> notificationIcon;
        
        public NotifyIconAdapter(ZentaNor.Client.Common.Contracts.Interfaces.IOfflineModeManager offlineModeManager)
        {
            this.offlineModeManager = offlineModeManager;
            
            this.notificationIcon = new System.Lazy<System.Windows.Forms.NotifyIcon>(()=>{return InitializeIcon();});
        }
        
        public System.Windows.Forms.NotifyIcon NotifyIcon
        {
            get
            {
                return notificationIcon.Value;
            }
        }
        
        /// <summary>
        /// Sets the tooltip to the product title, builds the Icon from the resource stream, closes
        /// the stream, and only then makes the icon visible.
        /// </summary>
        private System.Windows.Forms.NotifyIcon InitializeIcon()
        {
            var notify = new System.Windows.Forms.NotifyIcon();
            notify.Text = ZentaNor.Client.Presentation.Properties.Resources.ProductNameTitle;
            using (System.IO.Stream iconStream = System.Windows.Application.GetResourceStream(new System.Uri(IconSourcePath)).Stream)
            {
                notify.Icon = new System.Drawing.Icon(iconStream);
            }
            
            notify.Visible = true;
            return notify;
        }
        
        /// <summary>
        /// Returns without showing anything in offline mode. A document that is not version
        /// specific uses just Name; a version-specific one with no Version gives "name.ext"; one
        /// with a Version gives "name.ext v.label". Error status gets the error icon, and every
        /// other status gets the info icon.
        /// </summary>
        public void ShowDocumentStatus(ZentaNor.Client.Common.Contracts.Models.NotifyStatusModel status)
        {
            if (this.offlineModeManager.IsOfflineMode())
            {
                return;
            }
            
            string documentName = (status.IsVersionSpecific ? !status.Version.HasValue ? string.Format(DocumentNameFormat, status.Name, status.Extension) : string.Format(DocumentVersionFormat, status.Name, status.Extension, status.VersionLabel) : status.Name);
            System.Windows.Forms.ToolTipIcon icon = (status.Status == ZentaNor.Client.Common.Contracts.Models.NotificationStatus.Error ? System.Windows.Forms.ToolTipIcon.Error : System.Windows.Forms.ToolTipIcon.Info);
            string text = documentName + System.Environment.NewLine + status.Message;
            
            // text always holds a NewLine, so it is whitespace only when both the name and the
            // message are null, empty or whitespace; a single space then replaces it.
            if (string.IsNullOrWhiteSpace(text))
            {
                text = EmptyLineWithSpace;
            }
            
            this.notificationIcon.Value.ShowBalloonTip(NotificationTimeout, ZentaNor.Client.Presentation.Properties.Resources.ZentaNor, text, icon);
        }
        
        /// <summary>
        /// Shows the text as given with the info icon, unless offline mode suppresses it, the same
        /// check every Show method makes.
        /// </summary>
        public void ShowNotification(string notification)
        {
            if (this.offlineModeManager.IsOfflineMode())
            {
                return;
            }
            
            this.notificationIcon.Value.ShowBalloonTip(NotificationTimeout, ZentaNor.Client.Presentation.Properties.Resources.ZentaNor, notification, System.Windows.Forms.ToolTipIcon.Info);
        }
        
        public void ShowErrorNotification(string notification)
        {
            if (this.offlineModeManager.IsOfflineMode())
            {
                return;
            }
            
            this.notificationIcon.Value.ShowBalloonTip(NotificationTimeout, ZentaNor.Client.Presentation.Properties.Resources.ZentaNor, notification, System.Windows.Forms.ToolTipIcon.Error);
        }
        
        /// <summary>
        /// Uploading selects the uploading message and every other SaveStatus selects the uploaded
        /// one; the chosen message goes on the line below the attachment name.
        /// </summary>
        public void ShowDocumentAttachmentStatus(string attachmentName, ZentaNor.Client.Common.Contracts.Models.SaveStatus saveStatus)
        {
            if (this.offlineModeManager.IsOfflineMode())
            {
                return;
            }
            
            string top = saveStatus == ZentaNor.Client.Common.Contracts.Models.SaveStatus.Uploading ? ZentaNor.Client.Presentation.Properties.Resources.DocumentAttachmentUploadingMessage : ZentaNor.Client.Presentation.Properties.Resources.DocumentAttachmentUploadedMessage;
            string text = attachmentName + System.Environment.NewLine + top;

            this.notificationIcon.Value.ShowBalloonTip(NotificationTimeout, ZentaNor.Client.Presentation.Properties.Resources.ZentaNor, text, System.Windows.Forms.ToolTipIcon.Info);
        }
    }
}

namespace ZentaNor.Client.Presentation {
    using System.Collections.Generic;
    using System.Linq;
    using ZentaNor.Client.Common.Contracts;
    
    
    /// <summary>
    /// NavigatingInfoParams
    /// </summary>
    public class NavigatingInfoParams
    {
        
        public List<string> Path { get; set; }
        
        public ZentaNor.Client.Common.Contracts.Enums.LocationNavigationSettings Location { get; set; }
        
        public string NavigationCabinetId { get; set; }
        
        public bool CheckCabinetsWithoutWorkspaces { get; set; }
        
        public bool CheckSelectedNode { get; set; }
        
        public bool IgnoreLocationIfPathPresents { get; set; }
        
        /// <summary>
        /// True only for a non-null Path with at least one element; NullCheck is given false as the
        /// result for a null Path.
        /// </summary>
        public bool HasPath()
        {
            return this.Path.NullCheck(x => x.Any(), false);
        }
    }
}

namespace ZentaNor.Client.Presentation {
    using System.Collections.Generic;
    using ZentaNor.Client.Common.Contracts.Enums;
    using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
    
    
    /// <summary>
    /// NavigatingInfo
    /// </summary>
    public class NavigatingInfo
    {
        
        public ItemViewModel ParentNode { get; set; }
        
        /// <summary>
        /// A linked-list node, so the current segment is read through Value and the rest through
        /// Next.
        /// </summary>
        public LinkedListNode<string> Path { get; set; }
        
        public List<ItemViewModel> ViewModels { get; set; }
        
        public LocationNavigationSettings Location { get; set; }
        
        public bool IgnoreLocationIfPathPresents { get; set; }
    }
}

namespace ZentaNor.Client.Presentation {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZentaNor.Client.Common.Contracts;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Client.Common.Contracts.Infrastructure;
    
    
    /// <summary>
    /// NdDialogConfigurationHelper
    /// </summary>
    public static class NdDialogConfigurationHelper
    {
        
        /// <summary>
        /// The full document path becomes the initial file name. Its extension drives the selection
        /// unless forceUsedefaultSaveExtension is set; then an empty string is passed, which sends
        /// selection to the default-extension rule.
        /// </summary>
        public static SaveModel CreateSaveModel(string documentPath, IList<DocumentTypeFilterItem> supportedFileTypesForSave, DocumentTypeFilterItem defaultSaveExtension, bool forceUsedefaultSaveExtension = false)
        {
            DocumentTypeFilterItem documentSelectedExtension = GetDocumentSelectedExtension(forceUsedefaultSaveExtension ? string.Empty : documentPath.GetFileExtensionWithoutDot(), supportedFileTypesForSave, defaultSaveExtension);
            
            return new SaveModel {SelectedExtension = documentSelectedExtension, InitialFileName = documentPath, ForceShowProfileAttributes = false};
        }
        
        /// <summary>
        /// A non-blank extension is matched against the list case-insensitively, falling back to
        /// the first entry. Example: "DOCX" finds a "docx" entry, and "xyz" with no match returns
        /// the first entry.
        /// </summary>
        private static DocumentTypeFilterItem GetDocumentSelectedExtension(string extension, IList<DocumentTypeFilterItem> extensionsList, DocumentTypeFilterItem defaultSaveExtension)
        {
            if (!String.IsNullOrWhiteSpace(extension))
            {
                var result = extensionsList.FirstOrDefault(se => se.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase)) ?? extensionsList.FirstOrDefault();
                return result;
            }

            // With a blank extension: no default returns the first entry; otherwise the first
            // match on SaveAsType, then on case-sensitive Extension. With no match, or an empty
            // list, the result is null.
            return defaultSaveExtension == null ? extensionsList.FirstOrDefault() : extensionsList.FirstOrDefault(se => se.SaveAsType == defaultSaveExtension.SaveAsType) ?? extensionsList.FirstOrDefault(se => string.Equals(se.Extension, defaultSaveExtension.Extension));
        }
    }
}
