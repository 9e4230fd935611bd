namespace ZentaNor.Client.Dal.Enums
{
    /// <summary>
    /// The stored state of an echoed file; its values are those of EchoingFileState, which the adapters cast to and from.
    /// </summary>
    public enum FileState
    {
        None = 1,
        View,
        Editing,
        Update,
        Create,
        Downloading
    }
}
