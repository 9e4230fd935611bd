/*
 * Defines the event data and handler signatures for explorer notifications. One pairs the explorer
 * and target folder of a folder switch with a writable cancel flag. The other passes only the
 * explorer object. All three types are internal and hidden from COM.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ObroVik.OL
{
	#region OBDELIXOlExplorerBeforeFolderSwitchEventArgs
	[ComVisible(false)]
	internal class OBDELIXOlExplorerBeforeFolderSwitchEventArgs  : EventArgs
	{
		private object explorer;
		private object newFolder;
		private bool cancel;
		public OBDELIXOlExplorerBeforeFolderSwitchEventArgs(object explorer, object newFolder, bool cancel)
			:base()
		{
			this.explorer = explorer;
			this.newFolder = newFolder;
			this.cancel = cancel;
		}
		public object Explorer{get{return this.explorer;}}
		public object NewFolder{get{return this.newFolder;}}
		/// <summary>
		/// Cancel is the only settable property, so a handler can change it and any code holding
		/// this instance sees the new value.
		/// </summary>
		public bool Cancel{get{return this.cancel;}set{this.cancel = value;}}
	}
	#endregion

	#region OBDELIXOlExplorerBeforeFolderSwitch_EventHandler
	[ComVisible(false)]
	internal delegate void OBDELIXOlExplorerBeforeFolderSwitch_EventHandler(object sender, OBDELIXOlExplorerBeforeFolderSwitchEventArgs e);
	#endregion

	#region OBDELIXOlExplorer_EventHandler
	[ComVisible(false)]
	internal delegate void OBDELIXOlExplorer_EventHandler(object sender, object explorer);
	#endregion
}
