namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Asks whether a document's access list is to be frozen (its view model is FreezAclConfirmationDialogViewModel).
    /// </summary>
    public partial class FreezAclConfirmation
    {
        public FreezAclConfirmation()
        {
            InitializeComponent();
        }
    }
}
