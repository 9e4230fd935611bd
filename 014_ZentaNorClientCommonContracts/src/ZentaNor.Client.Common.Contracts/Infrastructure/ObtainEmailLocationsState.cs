/*
 * Seven states numbered 0 to 6; Successful is 0 but Successed is 6.
 */
namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    public enum ObtainEmailLocationsState
    {
        Successful,
        NotCurrentUser,
        DataEmpty,
        DifferentUser,
        Error,
        Failed,
        Successed
    }
}
