// Stand-in for the Office shared library (office.dll, namespace Microsoft.Office.Core): the types and members that the
// ZentaNor code uses, with no logic of Office. IRibbonControl, IRibbonUI, COMAddIn and COMAddIns are declared by the
// first commit itself and are left out here.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
	public interface _IMsoDispObj { }

	[Guid("000C0396-0000-0000-C000-000000000046")]
	public interface IRibbonExtensibility
	{
		string GetCustomUI(string RibbonID);
	}

	[Guid("000C033B-0000-0000-C000-000000000046")]
	public interface ICustomTaskPaneConsumer { }

	public interface CommandBars
	{
		void ExecuteMso(string idMso);
		bool GetEnabledMso(string idMso);
	}

	/// <summary>The command bars of an Office application that runs no command of its own: none is enabled, none runs.</summary>
	public class CommandBarsClass : CommandBars
	{
		public void ExecuteMso(string idMso) { }

		public bool GetEnabledMso(string idMso) => false;
	}

	public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoTriStateMixed = -2 }
}
