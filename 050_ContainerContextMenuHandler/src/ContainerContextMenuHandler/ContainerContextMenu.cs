/*
 * Adds a shell context menu for files and folders, offered only when every selected path passes
 * NdSyncHelper.CheckIfNdSyncItem. To build the menu, the selected paths go to the sync service,
 * which returns item descriptions; each description becomes a menu item whose click sends that
 * same description back. One adapter field serves both the menu build and every click.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZentaNor.ContainerContextMenuHandler.Properties;
using ZentaNor.SyncServiceClient;
using ZentaNor.SyncServiceClient.NdSynchronizationService;
using SharpShell.Attributes;
using SharpShell.SharpContextMenu;

namespace ZentaNor.ContainerContextMenuHandler
{
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.AllFilesAndFolders)]
    public class ContainerContextMenu : SharpContextMenu
    {
        private readonly NdSynchronizationServiceAdapter serviceAdapter = new NdSynchronizationServiceAdapter();

        protected override bool CanShowMenu()
        {
            // All returns true for an empty selection, so that case also shows the menu.
            return SelectedItemPaths.All(NdSyncHelper.CheckIfNdSyncItem);
        }

        protected override ContextMenuStrip CreateMenu()
        {
            // If the service yields null, ?. skips the mapping and ?? substitutes an empty array,
            // so the code below never sees null.
            var ndSyncContextMenuItems =
                serviceAdapter.CallServiceWithResult(client =>
                        client.GetNdSyncContextMenuItems(SelectedItemPaths.ToArray()))
                    ?.Select(CreateContextMenuItem)
                    .ToArray()
                ?? new ToolStripMenuItem[0];

            var contextMenuStrip = new ContextMenuStrip();

            // With no items, an empty strip is returned and no separators are added.
            if (!ndSyncContextMenuItems.Any()) return contextMenuStrip;
            
            contextMenuStrip.Items.Add(new ToolStripSeparator());

            // For example, three items go under one parent entry, while a single item sits
            // directly in the menu.
            if (ShouldBeAddedToSubMenu(ndSyncContextMenuItems))
            {
                var parentContextMenuItem = new ToolStripMenuItem(Resources.NdSyncActionsContextMenuItemCaption, Resources.NDSyncIcon16.ToBitmap());
                parentContextMenuItem.DropDownItems.AddRange(ndSyncContextMenuItems);
                contextMenuStrip.Items.Add(parentContextMenuItem);
            }
            else
            {
                contextMenuStrip.Items.AddRange(ndSyncContextMenuItems);
            }

            contextMenuStrip.Items.Add(new ToolStripSeparator());

            return contextMenuStrip;
        }

        private ToolStripMenuItem CreateContextMenuItem(NdSyncContextMenuItem ndSyncContextMenuItem)
        {
            var contextMenuItem = new ToolStripMenuItem(ndSyncContextMenuItem.Caption, Resources.NDSyncIcon16.ToBitmap())
            {
                Enabled = ndSyncContextMenuItem.IsEnabled
            };
            // The lambda captures this item's description, so each click sends its own entry to
            // the service.
            contextMenuItem.Click += (sender, args) =>
                serviceAdapter.CallService(client => client.ExecuteContextMenuItemAction(ndSyncContextMenuItem));
            return contextMenuItem;
        }

        private bool ShouldBeAddedToSubMenu(ToolStripMenuItem[] ndSyncContextMenuItems)
        {
            return ndSyncContextMenuItems.Length > 1;
        }
    }
}
