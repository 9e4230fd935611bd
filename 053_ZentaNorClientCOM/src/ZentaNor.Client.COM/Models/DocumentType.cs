namespace ZentaNor.Client.COM.Models;

/// <summary>
/// What an open operation handed to the COM client: a document or an attachment of a document.
/// </summary>
public enum DocumentType
{
    Document,
    Attachment,
}
