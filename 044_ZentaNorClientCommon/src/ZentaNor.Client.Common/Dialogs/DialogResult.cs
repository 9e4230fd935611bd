/*
 * Dialog outcomes with explicit values 0 to 9, so ItemSelected is the default and reordering
 * members keeps their numbers.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum DialogResult
    {
        ItemSelected = 0,
        OpenLocalFileDialog = 1,
        GotoWebApplication = 2,
        AdvancedSearch = 3,
        ReadOnly = 4,
        Print = 5,
        OpenAsNewVersion = 6,
        Cancel = 7,
        Home = 8,
        Ok = 9
    }
}
