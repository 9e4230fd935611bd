// Stand-in for the VSTO Outlook add-in base (Microsoft.Office.Tools.Outlook): what the ZentaNor ThisAddIn derives from
// and overrides. The loader (VSTO in Outlook) hands in the factory and the service provider; the base answers the host
// item and cached data from that provider, and raises Startup and Shutdown when told. Microsoft.Office.Tools.Factory and
// CustomTaskPaneCollection are the first commit's own types, so the task-pane collection is handed back as dynamic.
using System;
using System.ComponentModel;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;

namespace Microsoft.Office.Tools.Outlook
{
	/// <summary>The VSTO factory for Outlook add-ins.</summary>
	public interface Factory
	{
		dynamic CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, IHostItemProvider hostItemProvider, string primaryCookie, string identifier, object containerComponent);
	}

	public class OutlookAddInBase : ISupportInitialize, Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint
	{
		private readonly IServiceProvider serviceProvider;

		protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
		{
			this.serviceProvider = serviceProvider;
			DataHost = serviceProvider?.GetService(typeof(ICachedDataProvider)) as ICachedDataProvider;
		}

		public event EventHandler Startup;

		public event EventHandler Shutdown;

		protected ICachedDataProvider DataHost { get; }

		public void BeginInit() { }

		public void EndInit() { }

		protected virtual void Initialize() { }

		protected virtual void FinishInitialization() { }

		protected virtual void InitializeDataBindings() { }

		protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);

		protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);

		protected T GetHostItem<T>(Type primaryType, string primaryCookie)
			=> (T)((IHostItemProvider)serviceProvider.GetService(typeof(IHostItemProvider))).GetHostObject(primaryType, primaryCookie);

		protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

		protected virtual object RequestComAddInAutomationService() => null;

		/// <summary>Office asks the add-in for its ribbon and its automation object through here.</summary>
		protected virtual object RequestService(Guid serviceGuid)
			=> serviceGuid == typeof(IRibbonExtensibility).GUID ? CreateRibbonExtensibilityObject() : null;

		void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.Initialize() => Initialize();

		void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.FinishInitialization() => FinishInitialization();

		object Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.RequestService(Guid serviceGuid) => RequestService(serviceGuid);

		object Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.RequestComAddInAutomationService() => RequestComAddInAutomationService();

		void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.OnShutdown() => OnShutdown();
	}
}
