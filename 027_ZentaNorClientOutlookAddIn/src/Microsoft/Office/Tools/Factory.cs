/*
 * Declares two Visual Studio Tools for Office interfaces as embedded types: Factory and the
 * CustomTaskPaneCollection it builds. Factory returns the ribbon factory and creates task pane
 * collections. It is an IUnknown-only COM interface, so it has no IDispatch path.
 */
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Tools
{
	[ComImport]
	[Guid("C3A84BF1-E95B-4D23-952D-59E35673958E")]
	[DefaultMember("Item")]
	[TypeIdentifier]
	public interface CustomTaskPaneCollection : System.Collections.Generic.IEnumerable<CustomTaskPane>, IEnumerable, IDisposable
	{
		void BeginInit();

		void EndInit();
	}
}

namespace Microsoft.Office.Tools
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("857D6117-1E7B-422B-A9E3-F907304C709A")]
	[TypeIdentifier]
	public interface Factory
	{
		RibbonFactory GetRibbonFactory();

		CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, IHostItemProvider hostItemProvider, string primaryCookie, string identifier, object containerComponent);
	}

}
