/*
 * States a document can be in, each turned into an image by IDocumentStateImageProvider.
 */
namespace ZentaNor.Client.Presentation.Tools
{
    public enum DocumentState
    {
        CheckedOut,
        SelfCheckedOut,
        DocumentLocked
    }
}
