namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// The message that tells the add in to open a local file dialog for the user.
    /// </summary>
    public class ShowLocalOpenDialogMessage
    {
    }
}
