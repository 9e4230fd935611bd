/*
 * Empty interface that extends IDocumentSaveDialog3 and declares nothing of its own.
 */
namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDocumentSaveDialogImpl3 : IDocumentSaveDialog3
    {
    }
}
