/*
 * Hides the circle drawn inside the attributes expander's toggle button once the window's XAML has
 * loaded, and logs any failure instead of throwing.
 */
namespace ZentaNor.Client.Presentation.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Shapes;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Presentation.Controls;

    public partial class AddWorkspaceWindow
    {
        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// Element name looked up in the toggle button's control template; if the template has no
        /// element by this name, nothing is hidden.
        /// </summary>
        private const string EXPANDER_TOGGLEBUTTON_CIRTLE_NAME = "circle";

        public AddWorkspaceWindow(IExceptionLogger exceptionLogger)
        {
            this.exceptionLogger = exceptionLogger;
            this.InitializeComponent();

            // Must run after InitializeComponent, since the expander field is only set once the
            // XAML has been loaded.
            this.HideExpanderCircle();
        }

        private void HideExpanderCircle()
        {
            try
            {
                // ApplyTemplate builds the visual tree now, before the window is shown, so the
                // child search can find the toggle button.
                this.AttributesExpander?.ApplyTemplate();
                var toggleButton = this.AttributesExpander.GetChildOfType<ToggleButton>();
                if (toggleButton == null)
                {
                    return;
                }

                toggleButton.ApplyTemplate();
                var ellipse = (Ellipse)toggleButton.Template.FindName(EXPANDER_TOGGLEBUTTON_CIRTLE_NAME, toggleButton);
                if (ellipse == null)
                {
                    return;
                }

                ellipse.Visibility = Visibility.Hidden;
            }
            catch (Exception exc)
            {
                this.exceptionLogger.Log(exc, true, false);
            }
        }
    }
}
