using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter.DocumentListItems
{
    /// <summary>
    /// The base of the parts of an activity center list row (the favorite button, the record icon).
    /// </summary>
    public class ActivityCenterDocumentRecordUserControl : UserControl
    {
    }
}
