// Stand-in for the VSTO runtime (Microsoft.Office.Tools.Common): the types that the ZentaNor Outlook add-in and its
// generated VSTO code name. Microsoft.Office.Tools.Factory and CustomTaskPaneCollection are declared by the first commit
// itself (027 Microsoft/Office/Tools/Factory.cs) and are left out here.
using System;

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
}

namespace Microsoft.Office.Tools.Ribbon
{
	/// <summary>Makes ribbon objects for an add-in.</summary>
	public interface RibbonFactory { }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
	/// <summary>Marks the class that the VSTO loader starts.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class StartupObjectAttribute : Attribute
	{
		public StartupObjectAttribute(int index) => Index = index;

		public int Index { get; }
	}
}
