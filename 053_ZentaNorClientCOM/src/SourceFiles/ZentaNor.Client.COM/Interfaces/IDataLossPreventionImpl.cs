/*
 * Empty interface that extends IDataLossPrevention and adds no members.
 */
namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDataLossPreventionImpl : IDataLossPrevention
    {
    }
}
