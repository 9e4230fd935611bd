using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZentaNor.Client.Presentation.Extensions;
#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for MessageBoxWindow.xaml
    /// </summary>
    public partial class MessageBoxWindow
    {
        #region Constructors

        public MessageBoxWindow(MessageBoxImage icon, string messageBoxText)
        {
            InitializeComponent();
            // Icon values outside the four cases below leave the caption empty, so the automation
            // name falls back to the bare message.
            var icoCaption = string.Empty;
            switch (icon)
            {
                case MessageBoxImage.Warning:
                    icoCaption = Properties.Resources.WarningCaption;
                    break;
                case MessageBoxImage.Hand:
                    icoCaption = Properties.Resources.ErrorCaption;
                    break;
                case MessageBoxImage.Information:
                    icoCaption = Properties.Resources.InformationCaption;
                    break;
                case MessageBoxImage.Question:
                    icoCaption = Properties.Resources.QuestionCaption;
                    break;
            }

            // Example: a Warning icon with text "Disk full" gives the warning caption, a colon, a
            // space, then "Disk full".
            System.Windows.Automation.AutomationProperties.SetName(this, string.IsNullOrWhiteSpace(icoCaption) ? messageBoxText : $"{icoCaption}: {messageBoxText}");
            System.Windows.Automation.AutomationProperties.SetAutomationId(this, MessageBoxImage.Warning + "DialogId");
        }
        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Runs on Loaded so that the template parts of the message box can be looked up by name.
        /// </summary>
        private void MessageBoxInstanceLoaded(object sender, RoutedEventArgs e)
        {
            ////Change of appearance of Title and header
            try
            {
                //Move icon to left side of title
                var titleGrid = MessageBoxInstance.FindChildByName<Grid>("Title");
                // Column 2 and row span 2 refer to the layout of the header grid in the message
                // box template.
                titleGrid.SetValue(Grid.ColumnProperty, 2);
                titleGrid.SetValue(Grid.RowSpanProperty, 2);

                // Shrink first column in header grid
                var partHeaderGrid = MessageBoxInstance.FindChildByName<Grid>("PART_HeaderGrid");
                partHeaderGrid.ColumnDefinitions[0].Width = GridLength.Auto;

                // Move image a bit
                var partIcon = MessageBoxInstance.FindChildByName<Image>("PART_Icon");
                partIcon.Margin = new Thickness(1, 2, 0, 2);

                // Resize title / header grid (to smallest)
                var titleGridParent = MessageBoxInstance.FindChildByName<Grid>("TitleGrid");
                titleGridParent.HorizontalAlignment = HorizontalAlignment.Left;
            }
            catch { }

            // A separate try block, so a failed header restyle still lets the button automation
            // ids be set.
            try
            {
                //OKButton
                var okButton = MessageBoxInstance.FindChildByName<Grid>("OkButton");
                // Each lookup may return null, so every button is checked before its id is set.
                if (okButton != null)
                {
                    System.Windows.Automation.AutomationProperties.SetAutomationId(okButton, "OKButtonId");
                }

                var cancelButton = MessageBoxInstance.FindChildByName<Grid>("CancelButton");
                if (cancelButton != null)
                {
                    System.Windows.Automation.AutomationProperties.SetAutomationId(cancelButton, "CancelButtonId");
                }

                var yesButton = MessageBoxInstance.FindChildByName<Grid>("YesButton");
                if (yesButton != null)
                {
                    System.Windows.Automation.AutomationProperties.SetAutomationId(yesButton, "YesButtonId");
                }

                var noButton = MessageBoxInstance.FindChildByName<Grid>("NoButton");
                if (noButton != null)
                {
                    System.Windows.Automation.AutomationProperties.SetAutomationId(noButton, "NoButtonId");
                }

            }
            catch { }
        }

        /// <summary>
        /// Handles the DragDelta event of the MessageBoxInstance control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.Primitives.DragDeltaEventArgs"/> instance containing the event data.</param>
        private void MessageBoxInstanceOnHeaderDragDelta(object sender, DragDeltaEventArgs e)
        {
            // In right-to-left layout the horizontal drag change is mirrored, so the sign is
            // flipped to keep the window moving with the pointer.
            if (FlowDirection == FlowDirection.RightToLeft)
            {
                Left -= e.HorizontalChange;
            }
            else
            {
                Left += e.HorizontalChange;
            }

            Top += e.VerticalChange;
        }

        /// <summary>
        /// Handles the Closed event of the MessageBoxInstance control.
        /// If MessageBoxInstance control is closed by any means, this window will close as well 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void MessageBoxInstanceOnClosed(object sender, System.EventArgs e)
        {
            // Keeps this host window from staying open after the inner message box has closed.
            Close();
        }
        #endregion
    }
}
