namespace ZentaNor.Rest.Infrastructure.Enums
{
    /// <summary>Which items a list shows besides the documents of the chosen types.</summary>
    public enum ExtensionsFilterMode
    {
        /// <summary>Documents of the chosen types and the containers.</summary>
        None,
        /// <summary>Containers only.</summary>
        FoldersOnly,
        /// <summary>Documents of the chosen types and the containers a saved search can hold.</summary>
        ExcludeDocVersions,
        /// <summary>Documents of the chosen types only; everything when no type is chosen.</summary>
        ShowAllData
    }
}
