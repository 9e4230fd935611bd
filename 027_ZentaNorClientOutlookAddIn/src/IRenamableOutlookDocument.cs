/*
 * Reads the default subject of a document and renames its subject.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	internal interface IRenamableOutlookDocument
	{
		string GetDefaultSubject();

		void RenameSubject(string subject);
	}
}
