/*
 * Address bar states, numbered from 1: normal, loading and error.
 */
namespace ZentaNor.Client.Presentation.Controls
{
    public enum AddressBarStates
    {
        StandartMode = 1,
        Loading = 2,
        Error = 3
    }
}
