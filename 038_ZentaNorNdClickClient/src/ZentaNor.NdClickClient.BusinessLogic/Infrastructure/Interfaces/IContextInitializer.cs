/*
 * Declares two parameterless void operations: initializing a context and running echo cleanup.
 */
namespace ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces
{
    public interface IContextInitializer
    {
        void InitContext();

        void RunEchoCleanup();
    }
}
