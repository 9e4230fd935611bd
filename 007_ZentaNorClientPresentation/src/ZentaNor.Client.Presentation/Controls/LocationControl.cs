using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls
{
    /// <summary>
    /// A location of a save dialog's location list (its data context is the location's view model).
    /// </summary>
    public class LocationControl : ContentControl
    {
    }
}
