/*
 * Repeats the 30 members of IExtensibilityService5 with unchanged DispIds and signatures, and adds
 * new-version uploads at DispIds 31 and 32. UploadDocumentsNewVersion takes one
 * IDocumentsNewVersionUploadDto rather than separate arguments. Like Import3, it is a void call
 * paired by name with a result call, here CheckDocumentsNewVersionUploadResult.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
	[Guid("7455BA41-8124-4A35-B361-3383B472BE29")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IExtensibilityService6
	{
		[DispId(1)]
		void SetAuthorizationContext(IAuthorizationContext context);

		[DispId(2)]
		void Save(string fullFilePath, bool addToRecents = true, bool raiseEvent = true);

		/// <summary>
		/// Takes only the path. The upload, event, recents and auto-login flags exist only on
		/// Checkin2 at DispId 10.
		/// </summary>
		[DispId(3)]
		void Checkin(string filePath);
		
		[DispId(4)]
		void Checkout(string id, object version = null, bool addToRecents = true);
		
		[DispId(5)]
		IDocumentInfo GetLocalDocumentInfo(string fullFileName);
		
		[DispId(6)]
		void Download(string localFolderPath, string docId, object version = null, bool addToRecents = true);
		
		[DispId(7)]
		void Import(IImportDocumentsRequestCollection importRequests);
		
		[DispId(8)]
		ISaveResult CheckSaveResult();

		[DispId(9)]
		void EditProfile(string docId, IProfileAttributesCollection attributes);
		
		/// <summary>
		/// uploadChanges has no default, so a late-bound call must pass at least the path and this
		/// flag. The three flags after it default to true.
		/// </summary>
		[DispId(10)]
		void Checkin2(string filePath, bool uploadChanges, bool raiseEvent = true,
			bool addToRecents = true, bool autoLogin = true);
		
		[DispId(11)]
		IGetDocumentInfoResult GetDocumentInfo(string fullFileName, bool addNavigationPath);
		
		[DispId(12)]
		IExtensibilityTokensInfo GetActualTokens();
		
		[DispId(13)]
		ICheckInResult CheckCheckIn2Result();
		
		[DispId(14)]
		void Checkout2(string id, object version = null, bool raiseEvent = true, bool addToRecents = true);
		
		[DispId(15)]
		ICheckOutResult CheckCheckOut2Result();
		
		[DispId(16)]
		void Download2(string localFolderPath, string docId, object version = null, bool addToRecents = true,
			bool raiseEvent = true);
		
		[DispId(17)]
		IDownloadResult CheckDownload2Result();
		
		[DispId(18)]
		void EditProfile2(string docId, IProfileAttributesCollection attributes, bool raiseEvent = true);
		
		[DispId(19)]
		IEditProfileResult CheckEditProfile2Result();
		
		[DispId(20)]
		void Import2(IImportDocumentsRequestCollection importRequests, bool raiseEvent = true);
		
		[DispId(21)]
		IDocumentsImportFinishedResult CheckDocumentsImportFinishedResult();
		
		[DispId(22)]
		void Save2(string fullFilePath, bool addToRecents = true, bool autoLogin = true, bool raiseEvent = true);
		
		[DispId(23)]
		ISaveResult CheckSave2Result();
		
		[DispId(24)]
		IGetDocumentInfoResult2 GetDocumentInfo2(string fullFileName);

		[DispId(25)]
		void CheckDeletedShellAsync(string fileName);

		[DispId(26)]
		bool CheckDeletedShell(string fileName);

		[DispId(27)]
		IDeletedShellResult CheckDeletedShellResult();

		[DispId(28)]
		IGetDocumentInfoResult2 GetWebDocumentInfo(string documentId, int version);
		
		[DispId(29)]
		void Import3(IImportDocumentsRequestCollection2 importRequests, bool raiseEvent = true);
		
		[DispId(30)]
		IDocumentsImportFinishedResult3 CheckDocumentsImportFinishedResult3();
		
		/// <summary>
		/// raiseEvent defaults to true, as on Import3, so a call with only the DTO passes true.
		/// </summary>
		[DispId(31)]
		void UploadDocumentsNewVersion(IDocumentsNewVersionUploadDto uploadDto, bool raiseEvent = true);
		
		/// <summary>
		/// Returns IDocumentsNewVersionUploadFinishedResult and takes no argument, so it does not
		/// say which upload it reports on.
		/// </summary>
		[DispId(32)]
		IDocumentsNewVersionUploadFinishedResult CheckDocumentsNewVersionUploadResult();
	}
}
