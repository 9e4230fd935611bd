/*
 * Declares .NET interfaces that add events to the COM contracts. Each IExtensibilityServiceImplN
 * extends IExtensibilityServiceN and lists events named after that level's operations, typed with
 * delegates from the Helpers namespace. The COM members come from the extended interface, and only
 * the events are declared here.
 */
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.COM.Interfaces
{
	public interface IExtensibilityServiceImpl : IExtensibilityService
	{
		event SaveResultEventHandler SaveResultEvent;
		event CheckInResultEventHandler CheckInResultEvent;
		event ProcessDocumentEventHandler CheckOutResultEvent;
		event DownloadResultEventHandler DownloadResultEvent;
		event DocumentImportedEventHandler DocumentImportedEvent;
		event DocumentsImportFinishedEventHandler DocumentsImportFinishedEvent;
		event EditProfileEventHandler EditProfileResultEvent;
	}
	
	/// <summary>
	/// Impl3 repeats Impl2's seven events and adds the deleted-shell event, and Impl5 repeats those
	/// eight and adds two. The repeats are separate declarations, not inherited ones. A class
	/// implementing several of these interfaces therefore satisfies each same-named event with one
	/// public event of matching type, unless it implements them explicitly.
	/// </summary>
	public interface IExtensibilityServiceImpl2 : IExtensibilityService2
	{
		event ProcessDocumentEventHandler CheckOut2ResultEvent;
		event DownloadResultEventHandler Download2ResultEvent;
		event EditProfileEventHandler EditProfile2ResultEvent;
		event CheckInResultEventHandler CheckIn2ResultEvent;
		event DocumentsImportFinishedEventHandler DocumentsImportFinished2Event;
		event DocumentImportedEventHandler DocumentImported2Event;
		event SaveResultEventHandler Save2ResultEvent;
	}
	
	public interface IExtensibilityServiceImpl3 : IExtensibilityService3
	{
		event ProcessDocumentEventHandler CheckOut2ResultEvent;
		event DownloadResultEventHandler Download2ResultEvent;
		event EditProfileEventHandler EditProfile2ResultEvent;
		event CheckInResultEventHandler CheckIn2ResultEvent;
		event DocumentsImportFinishedEventHandler DocumentsImportFinished2Event;
		event DocumentImportedEventHandler DocumentImported2Event;
		event SaveResultEventHandler Save2ResultEvent;
		event DocumentDeletedShellEventHandler DocumentDeletedShellEvent;
	}

	/// <summary>
	/// Adds no events; the only member IExtensibilityService4 introduces, GetWebDocumentInfo,
	/// returns its result directly.
	/// </summary>
	public interface IExtensibilityServiceImpl4 : IExtensibilityService4
	{
	}

	public interface IExtensibilityServiceImpl5 : IExtensibilityService5
	{
		event ProcessDocumentEventHandler CheckOut2ResultEvent;
		event DownloadResultEventHandler Download2ResultEvent;
		event EditProfileEventHandler EditProfile2ResultEvent;
		event CheckInResultEventHandler CheckIn2ResultEvent;
		event DocumentsImportFinishedEventHandler DocumentsImportFinished2Event;
		event DocumentImportedEventHandler DocumentImported2Event;
		event SaveResultEventHandler Save2ResultEvent;
		event DocumentDeletedShellEventHandler DocumentDeletedShellEvent;
		/// <summary>
		/// Named DocumentImportFinished3Event here, while IExtensibilityServiceProxy5 declares
		/// DocumentsImportFinished3Event with the same delegate type. Code connecting the two must
		/// use each name as written.
		/// </summary>
		event DocumentImportedEvent3Handler DocumentImported3Event;
		event DocumentsImportFinishedEvent3Handler DocumentImportFinished3Event;
	}
	
	/// <summary>
	/// Declares only the two new-version upload events and repeats none of the earlier ones.
	/// </summary>
	public interface IExtensibilityServiceImpl6 : IExtensibilityService6
	{
		event DocumentNewVersionUploadFinishedHandler DocumentNewVersionUploadFinishedEvent;
		event DocumentsNewVersionUploadFinishedHandler DocumentsNewVersionUploadFinishedEvent;
	}
}
