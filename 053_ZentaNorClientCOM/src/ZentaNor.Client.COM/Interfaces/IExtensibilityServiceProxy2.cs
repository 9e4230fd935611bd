/*
 * Declares plain .NET interfaces, one per contract level from 2 to 6, each holding
 * SetAuthorizationContext plus a slice of the COM members. Proxy2 mirrors DispIds 10 to 23 of
 * IExtensibilityService2 together with their events. Proxy3 to Proxy6 mirror exactly the members
 * that IExtensibilityService3 to IExtensibilityService6 each appended. Most calls carry
 * JournalMethod, and JournalParameter gives selected parameters a Name such as file, doc id or doc
 * version. Result calls and events in Proxy2 and Proxy3 are unmarked, as is GetWebDocumentInfo,
 * while the result calls in Proxy5 and Proxy6 are marked.
 */
using Microsoft.Win32;
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.COM.Interfaces
{
	public interface IExtensibilityServiceProxy2
	{
		void SetAuthorizationContext(IAuthorizationContext context);

		/// <summary>
		/// Defaults differ from the COM signature. Here uploadChanges defaults to true and
		/// addToRecents to false, whereas IExtensibilityService2 requires uploadChanges and
		/// defaults addToRecents to true. A call that omits them through this interface passes
		/// different values than a late-bound call that omits them.
		/// </summary>
		[JournalMethod]
		void Checkin2([JournalParameter(Name = "file")]string fileName, bool uploadChanges = true,
			bool raiseEvent = true, bool addToRecents = false, bool autoLogin = true);

		[JournalMethod]
		IGetDocumentInfoResult GetDocumentInfo([JournalParameter(Name = "file")] string fullFileName, bool addNavigationPath);

		[JournalMethod]
		IExtensibilityTokensInfo GetActualTokens();

		ICheckInResult CheckCheckIn2Result();

		/// <summary>
		/// version is int? here instead of object, and raiseEvent and addToRecents have no
		/// defaults, so every caller of this interface supplies all four arguments.
		/// </summary>
		[JournalMethod]
		void Checkout2([JournalParameter(Name = "doc id")]string id, [JournalParameter(Name = "doc version")] int? version, bool raiseEvent, bool addToRecents);

		ICheckOutResult CheckCheckOut2Result();

		event ProcessDocumentEventHandler CheckOut2ResultEvent;

		/// <summary>
		/// Uses the same int? version as Checkout2. The document id parameter is named id, not
		/// docId as in the COM interface, which matters to callers using named arguments.
		/// </summary>
		[JournalMethod]
		void Download2(string localFolderPath, [JournalParameter(Name = "doc id")] string id,
			[JournalParameter(Name = "doc version")] int? version, bool addToRecents, bool raiseEvent);

		IDownloadResult CheckDownload2Result();

		event DownloadResultEventHandler Download2ResultEvent;

		[JournalMethod]
		void EditProfile2([JournalParameter(Name = "doc id")] string docId, IProfileAttributesCollection attributes,
			bool raiseEvent = true);

		event EditProfileEventHandler EditProfile2ResultEvent;

		IEditProfileResult CheckEditProfile2Result();

		event CheckInResultEventHandler CheckIn2ResultEvent;
		event DocumentsImportFinishedEventHandler DocumentsImportFinished2Event;

		/// <summary>
		/// Carries JournalMethod but names no parameter with JournalParameter, unlike the file- and
		/// id-based calls above it.
		/// </summary>
		[JournalMethod]
		void Import2(IImportDocumentsRequestCollection importRequests, bool raiseEvent = true);
		IDocumentsImportFinishedResult CheckDocumentsImportFinishedResult();
		event DocumentImportedEventHandler DocumentImported2Event;

		[JournalMethod]
		void Save2([JournalParameter(Name = "file")]string fullFilePath, bool addToRecents = true, bool autoLogin = true, bool raiseEvent = true);
		ISaveResult CheckSave2Result();
		event SaveResultEventHandler Save2ResultEvent;
	}
	
	public interface IExtensibilityServiceProxy3
	{
		void SetAuthorizationContext(IAuthorizationContext context);
		
		[JournalMethod]
		IGetDocumentInfoResult2 GetDocumentInfo2([JournalParameter(Name = "file")] string fullFileName);

		/// <summary>
		/// The parameter is filePath here but fileName on IExtensibilityService3, so named-argument
		/// callers must use the name of the interface they call through.
		/// </summary>
		[JournalMethod]
		void CheckDeletedShellAsync([JournalParameter(Name = "file")] string filePath);

		event DocumentDeletedShellEventHandler DocumentDeletedShellEvent;

		IDeletedShellResult CheckDeletedShellResult();

		[JournalMethod]
		bool CheckDeletedShell([JournalParameter(Name = "file")] string filePath);
	}

	public interface IExtensibilityServiceProxy4
	{
		void SetAuthorizationContext(IAuthorizationContext context);

		/// <summary>
		/// Unlike the other calls that return data in these interfaces, this one has no
		/// JournalMethod attribute.
		/// </summary>
		IGetDocumentInfoResult2 GetWebDocumentInfo(string documentId, int version);
	}

	public interface IExtensibilityServiceProxy5
	{
		void SetAuthorizationContext(IAuthorizationContext context);
		
		[JournalMethod]
		void Import3(IImportDocumentsRequestCollection2 importRequests, bool raiseEvent = true);
		
		/// <summary>
		/// Marked JournalMethod, unlike the result calls in Proxy2 and Proxy3.
		/// </summary>
		[JournalMethod]
		IDocumentsImportFinishedResult3 CheckDocumentsImportFinishedResult3();
		
		event DocumentImportedEvent3Handler DocumentImported3Event;
		
		/// <summary>
		/// Named DocumentsImportFinished3Event, while IExtensibilityServiceImpl5 spells it
		/// DocumentImportFinished3Event.
		/// </summary>
		event DocumentsImportFinishedEvent3Handler DocumentsImportFinished3Event;
	}
	
	public interface IExtensibilityServiceProxy6
	{
		void SetAuthorizationContext(IAuthorizationContext context);
		
		[JournalMethod]
		void UploadDocumentsNewVersion(IDocumentsNewVersionUploadDto documentsNewVersionUploadDto, bool raiseEvent = true);
		
		[JournalMethod]
		IDocumentsNewVersionUploadFinishedResult CheckDocumentsNewVersionUploadResult();
		
		event DocumentNewVersionUploadFinishedHandler DocumentNewVersionUploadFinishedEvent;
		
		event DocumentsNewVersionUploadFinishedHandler DocumentsNewVersionUploadFinishedEvent;
	}
}
