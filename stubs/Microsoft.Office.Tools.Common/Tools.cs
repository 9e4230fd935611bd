// Stand-in for the VSTO runtime (Microsoft.Office.Tools.Common): the types that the ZentaNor Outlook add-in and its
// generated VSTO code name. Microsoft.Office.Tools.Factory and CustomTaskPaneCollection are declared by the first commit
// itself (027 Microsoft/Office/Tools/Factory.cs) and are left out here, so AddInBase takes the factory as an object.
using System;
using System.ComponentModel;

namespace Microsoft.Office.Tools
{
	/// <summary>A task pane that Office shows beside a document window.</summary>
	public interface CustomTaskPane { }

	/// <summary>Hands the host's objects (the Office application) to an add-in; given by the program that loads it.</summary>
	public interface IHostItemProvider
	{
		object GetHostObject(Type primaryType, string primaryCookie);
	}

	/// <summary>The cached data of an add-in; given by the program that loads it.</summary>
	public interface ICachedDataProvider
	{
		bool IsCacheInitialized { get; }
		void FillCachedData(object hostItem);
		void StartCaching(object hostItem, string memberName);
		void StopCaching(object hostItem, string memberName);
		bool IsCached(object hostItem, string memberName);
		bool NeedsFill(object hostItem, string memberName);
	}

	/// <summary>
	/// The base of an application-level add-in (Excel, Visio, Word, PowerPoint): the loader (VSTO in Office) hands in the factory
	/// and the service provider, calls Initialize, asks for the ribbon, and raises Startup and Shutdown; the host item comes from that provider.
	/// </summary>
	public class AddInBase : ISupportInitialize, Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint
	{
		private readonly IServiceProvider serviceProvider;

		protected AddInBase(object factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
			=> this.serviceProvider = serviceProvider;

		public event EventHandler Startup;

		public event EventHandler Shutdown;

		public void BeginInit() { }

		public void EndInit() { }

		protected virtual void Initialize() { }

		protected virtual void FinishInitialization() { }

		protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);

		protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);

		protected T GetHostItem<T>(Type primaryType, string primaryCookie)
			=> (T)((IHostItemProvider)serviceProvider.GetService(typeof(IHostItemProvider))).GetHostObject(primaryType, primaryCookie);

		protected virtual Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

		protected virtual object RequestComAddInAutomationService() => null;

		/// <summary>Office asks the add-in for its ribbon through here.</summary>
		protected virtual object RequestService(Guid serviceGuid)
			=> serviceGuid == typeof(Microsoft.Office.Core.IRibbonExtensibility).GUID ? CreateRibbonExtensibilityObject() : null;

		void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.Initialize() => Initialize();

		void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.FinishInitialization() => FinishInitialization();

		object Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.RequestService(Guid serviceGuid) => RequestService(serviceGuid);

		object Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.RequestComAddInAutomationService() => RequestComAddInAutomationService();

		void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.OnShutdown() => OnShutdown();
	}
}

namespace Microsoft.Office.Tools.Ribbon
{
	/// <summary>Makes ribbon objects for an add-in.</summary>
	public interface RibbonFactory { }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
	/// <summary>
	/// What the loader (VSTO in Office) calls on the add-in it has created with the factory and the service provider: Initialize,
	/// the services Office asks for (the ribbon by its interface's GUID; the automation object that COMAddIn.Object hands to
	/// outside callers), FinishInitialization (which raises Startup), and OnShutdown.
	/// </summary>
	public interface IEntryPoint
	{
		void Initialize();

		object RequestService(Guid serviceGuid);

		object RequestComAddInAutomationService();

		void FinishInitialization();

		void OnShutdown();
	}

	/// <summary>Marks the class that the VSTO loader starts.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class StartupObjectAttribute : Attribute
	{
		public StartupObjectAttribute(int index) => Index = index;

		public int Index { get; }
	}
}
