using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls
{
    /// <summary>
    /// The list of a dialog's profile attributes (the dialog's view model is its data context).
    /// </summary>
    public class ProfileAttributesControl : UserControl
    {
    }
}
