/*
 * Replaces a panel container's header caption with localized text, both on the owner control and
 * whenever the header text is drawn. Text equal to "Folder View" or its localized form becomes the
 * localized folder header, and any other text becomes the localized reading pane header.
 */
using System;
using System.Windows.Forms;
using ZentaNor.Client.OutlookAddIn.Properties;

namespace ZentaNor.Client.OutlookAddIn
{
    public class LocalizedControlControl : ObroVik.Extensions.ADXContainerControlOL
    {
        private const string FOLDER_VIEW_PANEL_HEADER = "Folder View";
        private const string READING_PANE_PANEL_HEADER = "Reading Pane";

        protected override void OnDrawHeader(ObroVik.Extensions.DrawArgs e)
        {
            base.OnDrawHeader(e);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Setting Text waits for the owner's window handle; if the handle isn't created yet,
            // the update runs once the HandleCreated event fires.
            if (Owner.IsHandleCreated)
            {
                SetOwnerText();
            }
            else
            {
                Owner.HandleCreated += (sender, e) => SetOwnerText();
            }
        }

        private void SetOwnerText()
        { 
            Owner.Text = string.Equals(Owner.Text, FOLDER_VIEW_PANEL_HEADER) || 
                string.Equals(Owner.Text, Resources.FolderViewPanelHeader) ? 
                Resources.FolderViewPanelHeader : Resources.ReadingPanePanelHeader;
        }

        protected override void OnDrawText(ObroVik.Extensions.DrawTextArgs e)
        {
            e.Text = string.Equals(e.Text, FOLDER_VIEW_PANEL_HEADER) ||
                string.Equals(e.Text, Resources.FolderViewPanelHeader) ?
                Resources.FolderViewPanelHeader : Resources.ReadingPanePanelHeader;
            base.OnDrawText(e);
        }
    }
}
