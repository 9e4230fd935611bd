/*
 * Two empty interfaces that extend IDocumentOperations and IDocumentOperations2 without adding
 * members.
 */
namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDocumentOperationsImpl : IDocumentOperations
    {
    }

    public interface IDocumentOperations2Impl : IDocumentOperations2
    {
    }
}
