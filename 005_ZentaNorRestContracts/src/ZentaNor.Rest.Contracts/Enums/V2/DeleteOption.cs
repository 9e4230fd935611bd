/*
 * Delete modes numbered 0 to 2; DefaultForDocument aliases Delete, value 1.
 */
namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    /// DeleteOption
    /// </summary>
    public enum DeleteOption
    {
        UnfileContent = 0,
        Delete = 1,
        PermanentlyDelete = 2,
        DefaultForDocument = Delete
    }

}
