namespace ZentaNor.Client.Dal.Enums
{
    /// <summary>
    /// The stored stamp location of a conflicted document; its values are those of StampLocation, which the adapters cast to and from.
    /// </summary>
    public enum ConflictedStampLocation
    {
        EachPage,
        ExceptFirst,
        LastPage,
        None
    }
}
