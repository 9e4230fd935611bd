// Stand-in (Add-in Express for Outlook, ObroVik names): the rest of ADXOlFormsManager, whose source part 043 holds only in
// part. A partial class cannot span assemblies, so this piece stands here beside it rather than in stubs/ObroVik.OL.2005.
// Outlook is not here: the manager holds its form items and raises its events when told to; the mapping of drop regions to
// Outlook's windows is not rebuilt (every region is Unknown, and no pane of the add-in allows dropping).
using System;

namespace ObroVik.OL
{
	public sealed partial class ADXOlFormsManager
	{
		/// <summary>
		/// Raised only by RaiseError. With no subscriber the exception goes nowhere.
		/// </summary>
		public event EventHandler<ErrorEventArgs> OnError;
		public event EventHandler<NavigationPaneShowEventArgs> ADXNavigationPaneShow;
		public event Action OnInitialize;

		/// <summary>
		/// Created once with the manager and never replaced, so callers fill this collection
		/// instead of assigning a new one.
		/// </summary>
		public ADXOlFormsCollection Items { get; } = new ADXOlFormsCollection();

		public ADXOutlookVersion OutlookVersion { get; set; }

		/// <summary>Gives the type of the control that hosts the panes (a subclass of ADXContainerControlOL).</summary>
		public Func<Type> GetServiceContainerControlType { get; set; }

		/// <summary>Starts the manager for the add-in: it asks the add-in for its form items.</summary>
		public void Initialize(object addinModule)
		{
			// Handlers run synchronously on the calling thread, so form items they add are in
			// Items before Initialize returns.
			OnInitialize?.Invoke();
		}

		public void RaiseError(Exception exception)
		{
			OnError?.Invoke(this, new ErrorEventArgs(exception));
		}

		public void RaiseNavigationPaneShow(IntPtr explorerWindowHandle)
		{
			ADXNavigationPaneShow?.Invoke(this, new NavigationPaneShowEventArgs(explorerWindowHandle));
		}

		internal ObroVik.Extensions.AdxItemType GetExplorerAllowedDropAdxItemType(ADXOlExplorerAllowedDropRegions AllowedDropRegion, ADXOlExplorerItemTypes ExplorerItemType)
		{
			return ObroVik.Extensions.AdxItemType.OlUnknown;
		}

		internal ObroVik.Extensions.AdxItemType GetInspectorAllowedDropAdxItemType(ADXOlInspectorItemTypes InspectorItemType, ADXOlMailPostInspectorType MailPostInspectorType)
		{
			return ObroVik.Extensions.AdxItemType.OlUnknown;
		}

		internal ObroVik.Extensions.ADXWindowLayout GetExplorerAdxLayout(ADXOlExplorerAllowedDropRegions AllowedDropRegion)
		{
			return ObroVik.Extensions.ADXWindowLayout.Unknown;
		}

		internal ObroVik.Extensions.ADXWindowLayout GetInspectorAdxLayout(ADXOlInspectorAllowedDropRegions AllowedDropRegion)
		{
			return ObroVik.Extensions.ADXWindowLayout.Unknown;
		}

		private static class Log
		{
			public static void AddMessage(string message)
			{
				// The message goes only to the Trace listeners configured for the process.
				System.Diagnostics.Trace.WriteLine(message);
			}
		}

		private static class OutlookUtils
		{
			public static ADXOlReadingPaneLayout GetReadingPaneLayout(int outlookVersion, IntPtr explorerWindowHandle)
			{
				return ADXOlReadingPaneLayout.None;
			}
		}
	}
}
