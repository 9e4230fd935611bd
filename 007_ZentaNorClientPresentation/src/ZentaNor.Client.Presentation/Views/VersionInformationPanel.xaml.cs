/*
 * Panel with a bindable ShowPromoteDemote flag that defaults to true. It supplies its own
 * automation peer type, which adds nothing to FrameworkElementAutomationPeer.
 */
namespace ZentaNor.Client.Presentation.Views
{
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;

    public partial class VersionInformationPanel
    {
        /// <summary>
        /// A dependency property, so XAML can bind or style it. Bindings write the stored value
        /// directly and do not pass through the wrapper's setter below.
        /// </summary>
        public static DependencyProperty ShowPromoteDemoteProperty =
            DependencyProperty.Register(
                nameof(ShowPromoteDemote), typeof(bool), typeof(VersionInformationPanel),
                new PropertyMetadata(true));

        public VersionInformationPanel()
        {
            this.InitializeComponent();
        }

        public bool ShowPromoteDemote
        {
            get => (bool)this.GetValue(ShowPromoteDemoteProperty);
            set => this.SetValue(ShowPromoteDemoteProperty, value);
        }

        protected override AutomationPeer OnCreateAutomationPeer() =>
            new VersionInformationPanelAutomationPeer(this);

        public class VersionInformationPanelAutomationPeer : FrameworkElementAutomationPeer
        {
            public VersionInformationPanelAutomationPeer(VersionInformationPanel owner) :
                base(owner)
            {
            }
        }
    }
}
