namespace ZentaNor.Client.COM;

/// <summary>
/// Defines the result of the Unsaved Changes dialog form.
/// </summary>
public enum UnsavedChangesResult
{
    /// <summary>
    /// The cancel operation.
    /// </summary>
    Cancel = 0,

    /// <summary>
    /// The do not save operation.
    /// </summary>
    DoNotSave = 1,

    /// <summary>
    /// The save operation.
    /// </summary>
    Save = 2
}
