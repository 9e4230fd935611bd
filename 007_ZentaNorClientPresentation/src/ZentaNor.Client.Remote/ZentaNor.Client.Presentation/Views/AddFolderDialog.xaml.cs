/*
 * Code-behind for the add-folder dialog window; its constructor only loads the content defined in
 * XAML.
 */
namespace ZentaNor.Client.Presentation {
    
    
    /// <summary>
    /// AddFolderDialog
    /// </summary>
    public partial class AddFolderDialog : System.Windows.Window {
        
        public AddFolderDialog() {
            this.InitializeComponent();
        }
    }
}
