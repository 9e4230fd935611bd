/*
 * Generic contract that turns a response of type TInput into a TOutput, with optional extra
 * parameters.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces.Converters
{
    public interface IResponseConverter<out TOutput, TInput>
    {
        TOutput Convert(TInput response, params object[] convertParams);
    }
}
