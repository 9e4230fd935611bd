/*
 * Forwards control invalidation requests to the running add-in instance, one call per id. An empty
 * id list does nothing.
 */
using ZentaNor.Client.OutlookAddIn.Interfaces;

namespace ZentaNor.Client.OutlookAddIn {
	internal class OutlookWrapper : IOutlookWrapper {
		public void InvalidateControl( string controlId ) {
			Globals.ThisAddIn.InvalidateControl( controlId );
		}

		public void InvalidateControls( params string[] controlIds ) {
			foreach( string id in controlIds ) {
				this.InvalidateControl( id );
			}
		}
	}
}
