/*
 * Initializes hand-off extensions and answers per extension whether check-in closes.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IRenviDexHandOffManager
    {
        void InitializeHandOffExtensions();
        bool ShouldBeClosedOnCheckIn(string extension);
    }
}
