/*
 * Reports through one boolean call whether an internet connection is available.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IInternetConnectionAdapter
    {
        bool IsInternetConnected();
    }
}
