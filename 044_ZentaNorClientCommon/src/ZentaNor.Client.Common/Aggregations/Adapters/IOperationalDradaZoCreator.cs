/*
 * Creates an IOperationalDradaZo wrapped in OperationResult and returns an ActualTokensInfo value
 * directly.
 */
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IOperationalDradaZoCreator
    {
        OperationResult<IOperationalDradaZo> CreateDradaZo();

        ActualTokensInfo GetActualTokens();
    }
}
