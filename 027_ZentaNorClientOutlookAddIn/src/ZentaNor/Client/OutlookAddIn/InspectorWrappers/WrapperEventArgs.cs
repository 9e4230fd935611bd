using System;

namespace ZentaNor.Client.OutlookAddIn.InspectorWrappers
{
	/// <summary>
	/// The data of an inspector wrapper's InspectorClosed event (the wrapper itself is the sender).
	/// </summary>
	public class WrapperEventArgs : EventArgs
	{
	}
}
