/*
 * Shows a login and reports the outcome as a boolean.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface ILoginProvider
    {
        bool ShowLogin();
    }
}
