/*
 * Enumeration of outcomes when obtaining email locations.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    public enum ObtainEmailLocationsState
    {
        Successful,
        NotCurrentUser,
        DataEmpty
    }
}
