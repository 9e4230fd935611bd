namespace ZentaNor.Rest.Client.Enums
{
    /// <summary>
    ///     NdParentChildLookupColumnName: a column of a parent-child lookup table to select; the name is sent as it stands
    /// </summary>
    public enum NdParentChildLookupColumnName
    {
        parentkey,
        parentdescription,
        childkey,
        childdescription,
        childaccess,
        childclosed,
        childdefaulting,
        childhold,
        childuser
    }
}
