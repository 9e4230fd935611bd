/*
 * Code-behind for an icon control that only loads its XAML markup through InitializeComponent.
 */
namespace ZentaNor.Client.Presentation.Controls.ActivityCenter.DocumentListItems
{
    public partial class ActivityCenterFavoriteRecordIconControl
    {
        public ActivityCenterFavoriteRecordIconControl()
        {
            InitializeComponent();
        }
    }
}
