/*
 * Translates between Outlook explorer and inspector window layouts, item types, dock positions and
 * drop-region flags, and decides whether a forms collection item may be dropped into a given
 * region. The layout/item-type mappers are plain switches, and GetExplorerAdxItemType also reads
 * this.OutlookVersion and the reading-pane layout of the explorer window. The
 * Check*AllowedDropRegion methods combine two independent tests, one on item type and one on
 * window layout. Each test walks a fixed list of single drop-region flags, and a per-flag overload
 * first checks that the flag is set in the item's allowed-regions mask and then maps that flag to
 * a value to compare.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using ObroVik.MSO;
using ObroVik.OL;
using System.ComponentModel.Design;

namespace ObroVik.OL
{
	public sealed partial class ADXOlFormsManager : Component
	{
		#region Get ObroVik.Extensions.AdxItemType
		/// <summary>
		/// Gets the ObroVik.Extensions.AdxItemType value for the ADXOlExplorerLayout enumeration
		/// </summary>
		/// <param name="ExplorerArgs">The ObroVik.OL.ADXOlExplorerArguments argument.</param>
		/// <param name="ExplorerLayout">The ObroVik.OL.ADXOlExplorerLayout enumeration.</param>
		/// <returns>The ObroVik.Extensions.AdxItemType value.</returns>
		internal ObroVik.Extensions.AdxItemType GetExplorerAdxItemType(ADXOlExplorerLayout ExplorerLayout, ADXOlExplorerArguments ExplorerArgs)
		{
			// Starts as OlUnknown. Any layout without a case here (for example Unknown), an
			// unmatched inner item type, or a BottomNavigationPane whose version fails both
			// version tests all return OlUnknown.
			ObroVik.Extensions.AdxItemType itemType = ObroVik.Extensions.AdxItemType.OlUnknown;
			switch (ExplorerLayout) 
			{
				
				// All four dock layouts give OfficeTaskPane whatever the explorer item type is,
				// and ExplorerArgs is not read on this path.
				case (ADXOlExplorerLayout.DockLeft):
				case (ADXOlExplorerLayout.DockRight):
				case (ADXOlExplorerLayout.DockTop):
				case (ADXOlExplorerLayout.DockBottom):
					itemType = ObroVik.Extensions.AdxItemType.OfficeTaskPane;
					break;

				// Folder view and the four subpanes take their result from
				// ExplorerArgs.ExplorerItemType alone, so ExplorerArgs must be non-null here. The
				// side of the subpane has no effect on the result.
				case (ADXOlExplorerLayout.FolderView):
				case (ADXOlExplorerLayout.BottomSubpane):
				case (ADXOlExplorerLayout.LeftSubpane):
				case (ADXOlExplorerLayout.RightSubpane):
				case (ADXOlExplorerLayout.TopSubpane):
					switch (ExplorerArgs.ExplorerItemType)
					{
						case (ADXOlExplorerItemTypes.olMailItem):
							itemType = ObroVik.Extensions.AdxItemType.OlMail;
							break;

						case (ADXOlExplorerItemTypes.olAppointmentItem):
							itemType = ObroVik.Extensions.AdxItemType.OlAppointment;
							break;

						case (ADXOlExplorerItemTypes.olContactItem):
							itemType = ObroVik.Extensions.AdxItemType.OlContact;
							break;

						case (ADXOlExplorerItemTypes.olTaskItem):
							itemType = ObroVik.Extensions.AdxItemType.OlTask;
							break;

						case (ADXOlExplorerItemTypes.olJournalItem):
							itemType = ObroVik.Extensions.AdxItemType.OlJournal;
							break;

						case (ADXOlExplorerItemTypes.olNoteItem):
							itemType = ObroVik.Extensions.AdxItemType.OlNote;
							break;

						// Distribution list and post items both map to OlMail, so the result
						// cannot tell them apart from a mail folder.
						case (ADXOlExplorerItemTypes.olDistributionListItem):
							itemType = ObroVik.Extensions.AdxItemType.OlMail;
							break;

						case (ADXOlExplorerItemTypes.olPostItem):
							itemType = ObroVik.Extensions.AdxItemType.OlMail;
							break;

						// An unlisted explorer item type is logged with its name and leaves
						// itemType at OlUnknown; no exception is thrown.
						default:
							Log.AddMessage("GetExplorerAdxItemType: The ExplorerLayout is not found. See ExplorerItemTypes (" + ExplorerArgs.ExplorerItemType.ToString() + ")");
							break;
					}
					break;

				case (ADXOlExplorerLayout.WebViewPane):
					itemType = ObroVik.Extensions.AdxItemType.OlWebViewPane;
					break;

				// The result depends on the Outlook version: v2000 and v2002 give OlFolderList,
				// and any version whose integer value is 11 or more gives OlNavigationPane. A
				// version matching neither test leaves OlUnknown.
				case (ADXOlExplorerLayout.BottomNavigationPane):
					if ((this.OutlookVersion == ADXOutlookVersion.v2000) || (this.OutlookVersion == ADXOutlookVersion.v2002)) 
					{
						itemType = ObroVik.Extensions.AdxItemType.OlFolderList;
					}
					else if ((int)this.OutlookVersion >= 11) 
					{
						itemType = ObroVik.Extensions.AdxItemType.OlNavigationPane;
					}
					break;
				
				case ADXOlExplorerLayout.BottomTodoBar:
					itemType = ObroVik.Extensions.AdxItemType.OlTodoBar;
					break;

				case (ADXOlExplorerLayout.ReadingPane):
				case (ADXOlExplorerLayout.LeftReadingPane):
				case (ADXOlExplorerLayout.RightReadingPane):
				case (ADXOlExplorerLayout.TopReadingPane):
				case (ADXOlExplorerLayout.BottomReadingPane):
					itemType = ObroVik.Extensions.AdxItemType.OlReadingPane;
					break;

				// WindowNone maps straight to Ol10651066 without looking at the window.
				case (ADXOlExplorerLayout.WindowNone):
					itemType = ObroVik.Extensions.AdxItemType.Ol10651066;
					break;

				case (ADXOlExplorerLayout.WindowHorizontally):
					// Reads the reading-pane layout of the explorer window through its handle.
					// Only Right gives OlReadingPane; Bottom, or any other layout, falls back to
					// Ol10651066.
					if (OutlookUtils.GetReadingPaneLayout((int)this.OutlookVersion, ExplorerArgs.ExplorerWindowHandle) == ADXOlReadingPaneLayout.Right)
						itemType = ObroVik.Extensions.AdxItemType.OlReadingPane;
					else
						itemType = ObroVik.Extensions.AdxItemType.Ol10651066;
				break;

				case (ADXOlExplorerLayout.WindowVertically):
					// This is the mirror of the horizontal case: only a Bottom reading pane gives
					// Ol1067, and Right or any other layout gives Ol10651066.
					if (OutlookUtils.GetReadingPaneLayout((int)this.OutlookVersion, ExplorerArgs.ExplorerWindowHandle) == ADXOlReadingPaneLayout.Bottom)
						itemType = ObroVik.Extensions.AdxItemType.Ol1067;
					else
						itemType = ObroVik.Extensions.AdxItemType.Ol10651066;
				break;
			}

			return itemType;
		}
		#endregion

		#region ~

		/// <summary>
		/// Maps each explorer layout to the drop-region flag of the same name. WebViewPane and
		/// Unknown both give Unknown. Layouts without a case, such as WindowNone,
		/// WindowHorizontally and WindowVertically, reach the final return and also give Unknown.
		/// </summary>
		internal static ADXOlExplorerAllowedDropRegions ConvertLayoutToAllowedDropRegion(ADXOlExplorerLayout Layout)
		{
			switch (Layout) 
			{
				case (ADXOlExplorerLayout.BottomNavigationPane):
					return ADXOlExplorerAllowedDropRegions.BottomNavigationPane;

				case (ADXOlExplorerLayout.BottomReadingPane):
					return ADXOlExplorerAllowedDropRegions.BottomReadingPane;

				case (ADXOlExplorerLayout.BottomSubpane):
					return ADXOlExplorerAllowedDropRegions.BottomSubpane;

				case (ADXOlExplorerLayout.BottomTodoBar):
					return ADXOlExplorerAllowedDropRegions.BottomTodoBar;

				case (ADXOlExplorerLayout.FolderView):
					return ADXOlExplorerAllowedDropRegions.FolderView;

				case (ADXOlExplorerLayout.LeftReadingPane):
					return ADXOlExplorerAllowedDropRegions.LeftReadingPane;

				case (ADXOlExplorerLayout.LeftSubpane):
					return ADXOlExplorerAllowedDropRegions.LeftSubpane;

				case (ADXOlExplorerLayout.ReadingPane):
					return ADXOlExplorerAllowedDropRegions.ReadingPane;

				case (ADXOlExplorerLayout.RightReadingPane):
					return ADXOlExplorerAllowedDropRegions.RightReadingPane;
					
				case (ADXOlExplorerLayout.RightSubpane):
					return ADXOlExplorerAllowedDropRegions.RightSubpane;
					
				case (ADXOlExplorerLayout.TopReadingPane):
					return ADXOlExplorerAllowedDropRegions.TopReadingPane;

				case (ADXOlExplorerLayout.TopSubpane):
					return ADXOlExplorerAllowedDropRegions.TopSubpane;

				case (ADXOlExplorerLayout.Unknown):
					return ADXOlExplorerAllowedDropRegions.Unknown;

				case (ADXOlExplorerLayout.WebViewPane):
					return ADXOlExplorerAllowedDropRegions.Unknown;

				case (ADXOlExplorerLayout.DockTop):
					return ADXOlExplorerAllowedDropRegions.DockTop;

				case (ADXOlExplorerLayout.DockBottom):
					return ADXOlExplorerAllowedDropRegions.DockBottom;

				case (ADXOlExplorerLayout.DockLeft):
					return ADXOlExplorerAllowedDropRegions.DockLeft;

				case (ADXOlExplorerLayout.DockRight):
					return ADXOlExplorerAllowedDropRegions.DockRight;

			}

			return ADXOlExplorerAllowedDropRegions.Unknown;
		}

		/// <summary>
		/// Inspector counterpart. CompleteReplacement has no drop-region flag and gives Unknown,
		/// the same as Unknown and any unlisted layout.
		/// </summary>
		internal static ADXOlInspectorAllowedDropRegions ConvertLayoutToAllowedDropRegion(ADXOlInspectorLayout Layout)
		{
			switch (Layout) 
			{
				case (ADXOlInspectorLayout.BottomSubpane):
					return ADXOlInspectorAllowedDropRegions.BottomSubpane;

				case (ADXOlInspectorLayout.InspectorRegion):
					return ADXOlInspectorAllowedDropRegions.InspectorRegion;

				case (ADXOlInspectorLayout.LeftSubpane):
					return ADXOlInspectorAllowedDropRegions.LeftSubpane;

				case (ADXOlInspectorLayout.RightSubpane):
					return ADXOlInspectorAllowedDropRegions.RightSubpane;

				case (ADXOlInspectorLayout.TopSubpane):
					return ADXOlInspectorAllowedDropRegions.TopSubpane;

				case (ADXOlInspectorLayout.Unknown):
					return ADXOlInspectorAllowedDropRegions.Unknown;

				case (ADXOlInspectorLayout.CompleteReplacement):
					return ADXOlInspectorAllowedDropRegions.Unknown;

			}

			return ADXOlInspectorAllowedDropRegions.Unknown;
		}



		/// <summary>
		/// Only the four dock positions map to a layout, and anything else gives Unknown rather
		/// than throwing. Example: dockTop gives DockTop.
		/// </summary>
		internal static ADXOlExplorerLayout ConvertAdxDockPositionToADXOlExplorerLayout (ObroVik.Extensions.AdxDockPosition position)
		{
			switch (position)
			{
				case (ObroVik.Extensions.AdxDockPosition.dockLeft):
					return ADXOlExplorerLayout.DockLeft;
				
				case (ObroVik.Extensions.AdxDockPosition.dockTop):
					return ADXOlExplorerLayout.DockTop;
				
				case (ObroVik.Extensions.AdxDockPosition.dockRight):
					return ADXOlExplorerLayout.DockRight;

				case (ObroVik.Extensions.AdxDockPosition.dockBottom):
					return ADXOlExplorerLayout.DockBottom;

				default:
					return ADXOlExplorerLayout.Unknown;
			}
			
		}

		/// <summary>
		/// Inverse of ConvertAdxDockPositionToADXOlExplorerLayout, but stricter: any non-dock
		/// layout, including Unknown, throws, so callers must pass only the four Dock* layouts.
		/// Round trip: DockLeft gives dockLeft, which gives DockLeft again.
		/// </summary>
		internal static ObroVik.Extensions.AdxDockPosition ConvertADXOlExplorerLayoutToAdxDockPosition (ADXOlExplorerLayout ExplorerLayout)		
		{
			switch (ExplorerLayout)
			{
				case (ADXOlExplorerLayout.DockLeft):
					return ObroVik.Extensions.AdxDockPosition.dockLeft;

				case (ADXOlExplorerLayout.DockTop):
					return ObroVik.Extensions.AdxDockPosition.dockTop;

				case (ADXOlExplorerLayout.DockRight):
					return ObroVik.Extensions.AdxDockPosition.dockRight;

				case (ADXOlExplorerLayout.DockBottom):
					return ObroVik.Extensions.AdxDockPosition.dockBottom;

				default:
						throw new Exception ("ConvertADXOlExplorerLayoutToAdxDockPosition: no suitable ExplorerLayout");
			}
		}

		#endregion

		#region GetExplorerLayout
		/// <summary>
		/// GetExplorerLayout.
		/// </summary>
		/// <param name="ItemType">The ObroVik.Extensions.AdxItemType argument.</param>
		/// <returns>The ObroVik.OL.ADXOlExplorerLayout value.</returns>
		internal ADXOlExplorerLayout GetExplorerLayout(ObroVik.Extensions.AdxItemType ItemType, ObroVik.Extensions.ADXWindowLayout WindowLayout)
		{
			// Maps an item type and window layout back to an explorer layout, roughly reversing
			// GetExplorerAdxItemType. Example: FolderView with olMailItem gives OlMail, and OlMail
			// with Client gives FolderView again. Every inner switch that matches nothing breaks
			// out to the final Unknown.
			switch (ItemType)
			{
				// For the folder list, only Bottom gives a real layout (BottomNavigationPane). The
				// explicit Unknown cases return the same value that falling through would.
				case (ObroVik.Extensions.AdxItemType.OlFolderList):
					switch (WindowLayout)
					{
						case (ObroVik.Extensions.ADXWindowLayout.Client):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Bottom):
							return ADXOlExplorerLayout.BottomNavigationPane;

						case (ObroVik.Extensions.ADXWindowLayout.Left):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Right):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Top):
							return ADXOlExplorerLayout.Unknown;
					}
					break;

				// Every path for OlOutlookBar ends in Unknown. Bottom has no case here and reaches
				// the final return.
				case (ObroVik.Extensions.AdxItemType.OlOutlookBar):
					switch (WindowLayout)
					{
						case (ObroVik.Extensions.ADXWindowLayout.Client):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Left):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Right):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Top):
							return ADXOlExplorerLayout.Unknown;
					}
					break;

				// Same mapping as OlFolderList, so both item types resolve to BottomNavigationPane
				// for a Bottom window layout.
				case (ObroVik.Extensions.AdxItemType.OlNavigationPane):
					switch (WindowLayout)
					{
						case (ObroVik.Extensions.ADXWindowLayout.Client):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Bottom):
							return ADXOlExplorerLayout.BottomNavigationPane;

						case (ObroVik.Extensions.ADXWindowLayout.Left):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Right):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Top):
							return ADXOlExplorerLayout.Unknown;
					}
					break;

				// The to-do bar has a position only at the bottom; every other window layout gives
				// Unknown.
				case (ObroVik.Extensions.AdxItemType.OlTodoBar):
					switch (WindowLayout)
					{
						case (ObroVik.Extensions.ADXWindowLayout.Client):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Bottom):
							return ADXOlExplorerLayout.BottomTodoBar;

						case (ObroVik.Extensions.ADXWindowLayout.Left):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Right):
							return ADXOlExplorerLayout.Unknown;

						case (ObroVik.Extensions.ADXWindowLayout.Top):
							return ADXOlExplorerLayout.Unknown;
					}
					break;

				// The six folder item types share one mapping: Client gives the folder view, and
				// each side gives the matching subpane. A dock window layout has no case here and
				// gives Unknown.
				case (ObroVik.Extensions.AdxItemType.OlMail):
				case (ObroVik.Extensions.AdxItemType.OlAppointment):
				case (ObroVik.Extensions.AdxItemType.OlContact):
				case (ObroVik.Extensions.AdxItemType.OlJournal):
				case (ObroVik.Extensions.AdxItemType.OlNote):
				case (ObroVik.Extensions.AdxItemType.OlTask):
					switch (WindowLayout)
					{
						case (ObroVik.Extensions.ADXWindowLayout.Client):
							return ADXOlExplorerLayout.FolderView;

						case (ObroVik.Extensions.ADXWindowLayout.Bottom):
							return ADXOlExplorerLayout.BottomSubpane;

						case (ObroVik.Extensions.ADXWindowLayout.Left):
							return ADXOlExplorerLayout.LeftSubpane;

						case (ObroVik.Extensions.ADXWindowLayout.Right):
							return ADXOlExplorerLayout.RightSubpane;

						case (ObroVik.Extensions.ADXWindowLayout.Top):
							return ADXOlExplorerLayout.TopSubpane;

						case (ObroVik.Extensions.ADXWindowLayout.Unknown):
							return ADXOlExplorerLayout.Unknown;
					}
					break;

				// Client gives the plain ReadingPane, and each side gives the reading pane on that
				// side. Unknown and dock layouts fall through to Unknown.
				case (ObroVik.Extensions.AdxItemType.OlReadingPane):
					switch (WindowLayout)
					{
						case (ObroVik.Extensions.ADXWindowLayout.Client):
							return ADXOlExplorerLayout.ReadingPane;

						case (ObroVik.Extensions.ADXWindowLayout.Bottom):
							return ADXOlExplorerLayout.BottomReadingPane;

						case (ObroVik.Extensions.ADXWindowLayout.Left):
							return ADXOlExplorerLayout.LeftReadingPane;

						case (ObroVik.Extensions.ADXWindowLayout.Right):
							return ADXOlExplorerLayout.RightReadingPane;

						case (ObroVik.Extensions.ADXWindowLayout.Top):
							return ADXOlExplorerLayout.TopReadingPane;
					}
					break;

				// A task pane responds only to the Dock* window layouts. Plain Left, Right, Top,
				// Bottom or Client give Unknown.
				case ObroVik.Extensions.AdxItemType.OfficeTaskPane:
					switch (WindowLayout)
					{
						case (ObroVik.Extensions.ADXWindowLayout.DockBottom):
							return ADXOlExplorerLayout.DockBottom;

						case (ObroVik.Extensions.ADXWindowLayout.DockLeft):
							return ADXOlExplorerLayout.DockLeft;

						case (ObroVik.Extensions.ADXWindowLayout.DockRight):
							return ADXOlExplorerLayout.DockRight;

						case (ObroVik.Extensions.ADXWindowLayout.DockTop):
							return ADXOlExplorerLayout.DockTop;

					}
					break;
			}

			return ADXOlExplorerLayout.Unknown;
		}
		#endregion

		#region GetInspectorLayout
		/// <summary>
		/// GetInspectorLayout.
		/// </summary>
		/// <param name="ItemType">The ObroVik.Extensions.AdxItemType argument.</param>
		/// <returns>The ObroVik.OL.ADXOlInspectorLayout value.</returns>
		internal ADXOlInspectorLayout GetInspectorLayout(ObroVik.Extensions.AdxItemType ItemType, ObroVik.Extensions.ADXWindowLayout WindowLayout)
		{
			// Unlike the explorer version, an item type that is not one of the listed inspector
			// types throws instead of returning Unknown. The final return is reached only when a
			// listed inspector type meets a window layout without a case, such as a Dock* value.
			switch (ItemType)
			{
				case (ObroVik.Extensions.AdxItemType.OlMailInspector):
				case (ObroVik.Extensions.AdxItemType.OlWordMailInspector):
				case (ObroVik.Extensions.AdxItemType.OlAppointmentInspector):
				case (ObroVik.Extensions.AdxItemType.OlTaskInspector):
				case (ObroVik.Extensions.AdxItemType.OlContactInspector):
				case (ObroVik.Extensions.AdxItemType.OlJournalInspector):
				case (ObroVik.Extensions.AdxItemType.OlReportInspector):
				case (ObroVik.Extensions.AdxItemType.OlMeetingInspector):
				case (ObroVik.Extensions.AdxItemType.OlDistributionListInspector):
				case (ObroVik.Extensions.AdxItemType.OlSharingInspector):
				case (ObroVik.Extensions.AdxItemType.OlMobileInspector):
				case (ObroVik.Extensions.AdxItemType.OlDefaultInspector):
					switch (WindowLayout)
					{
						case (ObroVik.Extensions.ADXWindowLayout.Client):
							return ADXOlInspectorLayout.InspectorRegion;

						case (ObroVik.Extensions.ADXWindowLayout.Bottom):
							return ADXOlInspectorLayout.BottomSubpane;

						case (ObroVik.Extensions.ADXWindowLayout.Left):
							return ADXOlInspectorLayout.LeftSubpane;

						case (ObroVik.Extensions.ADXWindowLayout.Right):
							return ADXOlInspectorLayout.RightSubpane;

						case (ObroVik.Extensions.ADXWindowLayout.Top):
							return ADXOlInspectorLayout.TopSubpane;

						case (ObroVik.Extensions.ADXWindowLayout.Unknown):
							return ADXOlInspectorLayout.Unknown;
					}
					break;

				default:
					throw new Exception("GetInspectorLayout: The InspectorLayout is not found.");
			}

			return ADXOlInspectorLayout.Unknown;
		}

		#endregion

		internal bool CheckInspectorAllowedDropRegion(ADXOlFormsCollectionItem Item, ObroVik.Extensions.AdxItemType RegionItemType, ObroVik.Extensions.ADXWindowLayout RegionWindowLayout, ADXOlInspectorItemTypes DragContextInspectorItemType,
														ADXOlMailPostInspectorType DragContextMailInspectorType)
		{
			// Both flags are overwritten before use, so their initial false values never reach the
			// result.
			bool bCheckGroup = false;
			bool bCheckLayout = false;

			bCheckGroup = CompareInspectorAllowedDropRegionsAndAdxItemType(Item, RegionItemType, DragContextInspectorItemType, DragContextMailInspectorType);
			bCheckLayout = CompareInspectorAllowedDropRegionsAndWindowLayout(Item, RegionWindowLayout);

			// The non-short-circuit & evaluates both operands; the result is true only when both
			// are true. The two tests are independent, so one allowed flag can satisfy the
			// item-type test while a different one satisfies the layout test.
			return (bCheckGroup & bCheckLayout);
		}

		internal bool CompareInspectorAllowedDropRegionsAndAdxItemType(ADXOlFormsCollectionItem Item, ObroVik.Extensions.AdxItemType ItemType, ADXOlInspectorItemTypes InspectorItemType, 
														ADXOlMailPostInspectorType MailPostInspectorType)
		{

			// Tries the five inspector flags in this order and returns true at the first match.
			// The per-flag overload passes only the inspector type and the mail/post type to
			// GetInspectorAllowedDropAdxItemType, so the computed type is the same for every flag.
			// The result is therefore: at least one of the five flags is set, and that computed
			// type equals ItemType.
			if (CompareInspectorAllowedDropRegionsAndAdxItemType(Item, ItemType, InspectorItemType, MailPostInspectorType, ADXOlInspectorAllowedDropRegions.InspectorRegion))
				return true;
			else if (CompareInspectorAllowedDropRegionsAndAdxItemType(Item, ItemType, InspectorItemType, MailPostInspectorType, ADXOlInspectorAllowedDropRegions.BottomSubpane))
				return true;
			else if (CompareInspectorAllowedDropRegionsAndAdxItemType(Item, ItemType, InspectorItemType, MailPostInspectorType, ADXOlInspectorAllowedDropRegions.LeftSubpane))
				return true;
			else if (CompareInspectorAllowedDropRegionsAndAdxItemType(Item, ItemType, InspectorItemType, MailPostInspectorType, ADXOlInspectorAllowedDropRegions.RightSubpane))
				return true;
			else if (CompareInspectorAllowedDropRegionsAndAdxItemType(Item, ItemType, InspectorItemType, MailPostInspectorType, ADXOlInspectorAllowedDropRegions.TopSubpane))
				return true;

			return false;
		}

		internal bool CompareInspectorAllowedDropRegionsAndAdxItemType(ADXOlFormsCollectionItem Item, ObroVik.Extensions.AdxItemType ItemType, ADXOlInspectorItemTypes InspectorItemType, 
																		ADXOlMailPostInspectorType MailPostInspectorType, ADXOlInspectorAllowedDropRegions AllowedDropRegion)
		{

			// (mask & flag) == flag holds only when every bit of the flag is set in the item's
			// mask. Here the flag serves only as a gate, because the item-type lookup below does
			// not take it as input.
			if ((Item.InspectorAllowedDropRegions & AllowedDropRegion) == AllowedDropRegion)
			{
				ObroVik.Extensions.AdxItemType tempItemType = GetInspectorAllowedDropAdxItemType(InspectorItemType, MailPostInspectorType);
				if (tempItemType == ItemType)
				{
					return true;
				}
			}

			return false;
		}



		internal bool CompareInspectorAllowedDropRegionsAndWindowLayout(ADXOlFormsCollectionItem Item,
												ObroVik.Extensions.ADXWindowLayout WindowLayout)
		{
			// Returns true when any of the five flags is both allowed and maps, through
			// GetInspectorAdxLayout, to WindowLayout. Because every branch returns on a match, the
			// order of the tries does not change the result.
			if (CompareInspectorAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlInspectorAllowedDropRegions.BottomSubpane))
				return true;
			else if (CompareInspectorAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlInspectorAllowedDropRegions.InspectorRegion))
				return true;
			else if (CompareInspectorAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlInspectorAllowedDropRegions.LeftSubpane))
				return true;
			else if (CompareInspectorAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlInspectorAllowedDropRegions.RightSubpane))
				return true;
			else if (CompareInspectorAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlInspectorAllowedDropRegions.TopSubpane))
				return true;

			return false;
		}

		internal bool CompareInspectorAllowedDropRegionsAndWindowLayout(ADXOlFormsCollectionItem Item, ObroVik.Extensions.ADXWindowLayout WindowLayout, ADXOlInspectorAllowedDropRegions AllowedDropRegion)
		{
			// Unlike the item-type test, the flag itself is mapped here, so a layout match needs
			// the specific allowed flag whose layout equals WindowLayout.
			if ((Item.InspectorAllowedDropRegions & AllowedDropRegion) == AllowedDropRegion)
			{
				ObroVik.Extensions.ADXWindowLayout tempLayout = GetInspectorAdxLayout(AllowedDropRegion);
				if (tempLayout == WindowLayout)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Has the same shape as the inspector check, but the layout test also receives
		/// RegionItemType. That way it only tries the flags that belong to that item type's family.
		/// </summary>
		internal bool CheckExplorerAllowedDropRegion(ADXOlFormsCollectionItem Item, ObroVik.Extensions.AdxItemType RegionItemType, ObroVik.Extensions.ADXWindowLayout RegionWindowLayout, 
														ADXOlExplorerItemTypes DragContextExplorerItemType)
		{
			bool bCheckGroup = false;
			bool bCheckLayout = false;

			bCheckGroup = CompareExplorerAllowedDropRegionsAndAdxItemType(Item, RegionItemType, DragContextExplorerItemType);
			bCheckLayout = CompareExplorerAllowedDropRegionsAndWindowLayout(Item, RegionItemType, RegionWindowLayout);

			// Both operands are always evaluated because & on bools does not short-circuit; the
			// result is true only if both tests pass.
			return (bCheckGroup & bCheckLayout);
		}

		internal bool CompareExplorerAllowedDropRegionsAndAdxItemType(ADXOlFormsCollectionItem Item, ObroVik.Extensions.AdxItemType ItemType, ADXOlExplorerItemTypes ExplorerItemType)
		{
			// Tries all sixteen explorer flags, from the navigation pane to the four dock
			// positions, and stops at the first allowed flag whose mapped item type equals
			// ItemType. Here the flag is passed into the mapping, so each flag can yield a
			// different item type.
			if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.BottomNavigationPane ))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.BottomTodoBar ))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.FolderView ))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.BottomSubpane ))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.LeftSubpane ))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.RightSubpane ))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.TopSubpane ))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.ReadingPane))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.LeftReadingPane))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.RightReadingPane))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.TopReadingPane))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.BottomReadingPane))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.DockBottom))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.DockLeft))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.DockRight))
				return true;
			else if (CompareExplorerAllowedDropRegionsAndAdxItemType(Item, ItemType, ExplorerItemType, ADXOlExplorerAllowedDropRegions.DockTop))
				return true;

			return false;
		}

		internal bool CompareExplorerAllowedDropRegionsAndAdxItemType(ADXOlFormsCollectionItem Item, ObroVik.Extensions.AdxItemType ItemType, ADXOlExplorerItemTypes ExplorerItemType, ADXOlExplorerAllowedDropRegions AllowedDropRegion)
		{
			// The flag must be fully present in the item's explorer mask. Only then is it mapped,
			// together with the explorer item type, to an AdxItemType for comparison.
			if ((Item.ExplorerAllowedDropRegions & AllowedDropRegion) == AllowedDropRegion)
			{
				ObroVik.Extensions.AdxItemType tempItemType = GetExplorerAllowedDropAdxItemType(AllowedDropRegion, ExplorerItemType);
				if (tempItemType == ItemType)
				{
					return true;
				}
			}

			return false;
		}

		internal bool CompareExplorerAllowedDropRegionsAndWindowLayout(ADXOlFormsCollectionItem Item, ObroVik.Extensions.AdxItemType RegionItemType, ObroVik.Extensions.ADXWindowLayout WindowLayout)
		{
			// Picks the group of flags that fits the region's item type. The six folder types
			// check the folder view and the subpanes, the folder list and navigation pane check
			// BottomNavigationPane, the reading pane checks its five flags, the to-do bar checks
			// BottomTodoBar, and the task pane checks the four docks. Example: an item allowing
			// only LeftSubpane, tested against OlMail, passes only if GetExplorerAdxLayout returns
			// WindowLayout for LeftSubpane.
			switch (RegionItemType)
			{
				case (ObroVik.Extensions.AdxItemType.OlMail):
				case (ObroVik.Extensions.AdxItemType.OlAppointment):
				case (ObroVik.Extensions.AdxItemType.OlContact):
				case (ObroVik.Extensions.AdxItemType.OlJournal):
				case (ObroVik.Extensions.AdxItemType.OlNote):
				case (ObroVik.Extensions.AdxItemType.OlTask):
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.FolderView))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.BottomSubpane))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.LeftSubpane))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.RightSubpane))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.TopSubpane))
						return true;
					break;

				case (ObroVik.Extensions.AdxItemType.OlFolderList):
				case (ObroVik.Extensions.AdxItemType.OlNavigationPane):
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.BottomNavigationPane))
						return true;
					break;

				case (ObroVik.Extensions.AdxItemType.OlReadingPane):
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.ReadingPane))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.LeftReadingPane))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.RightReadingPane))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.TopReadingPane))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.BottomReadingPane))
						return true;
					break;

				case (ObroVik.Extensions.AdxItemType.OlTodoBar):
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.BottomTodoBar))
						return true;
					break;

				case (ObroVik.Extensions.AdxItemType.OfficeTaskPane):
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.DockBottom))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.DockLeft))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.DockRight))
						return true;
					if (CompareExplorerAllowedDropRegionsAndWindowLayout(Item, WindowLayout, ADXOlExplorerAllowedDropRegions.DockTop))
						return true;

					break;

				// The Outlook bar has no drop-region flag, so it always gives false. Item types
				// with no case, such as OlWebViewPane or OlUnknown, also reach the final false.
				case (ObroVik.Extensions.AdxItemType.OlOutlookBar):
					break;
			}

			return false;
		}

		internal bool CompareExplorerAllowedDropRegionsAndWindowLayout(ADXOlFormsCollectionItem Item, ObroVik.Extensions.ADXWindowLayout WindowLayout, ADXOlExplorerAllowedDropRegions AllowedDropRegion)
		{
			// A match needs this exact flag to be allowed and its layout from GetExplorerAdxLayout
			// to equal WindowLayout. The item type plays no part at this level.
			if ((Item.ExplorerAllowedDropRegions & AllowedDropRegion) == AllowedDropRegion)
			{
				ObroVik.Extensions.ADXWindowLayout tempLayout = GetExplorerAdxLayout(AllowedDropRegion);
				if (tempLayout == WindowLayout)
				{
					return true;
				}
			}

			return false;
		}

	}
}
