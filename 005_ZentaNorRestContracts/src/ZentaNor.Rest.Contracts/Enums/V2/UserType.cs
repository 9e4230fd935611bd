/*
 * User categories numbered 0 to 5, as a plain enum, not bit flags.
 */
namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    /// User type
    /// </summary>
    public enum UserType
    {
        Internal = 0,
        FullAdmin = 1,
        External = 2,
        MemberAdmin = 3,
        Externanl = 4,
        FileRoom = 5
    }

}
