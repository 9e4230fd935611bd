/*
 * Publishes the client's COM-facing services on the process-wide ExeCOMServer instance by
 * registering one factory per implementation and interface pair, each handed the supplied
 * injection container and a fixed GUID string. Newer interface revisions are registered beside the
 * older ones rather than replacing them, so callers built against any revision still find theirs.
 * Registrations are grouped into regions named after the release that first needs them, in rising
 * order.
 */
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Server;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client
{
	internal static class ComServerInitializer
	{
		/// <summary>
		/// Every factory receives this same container, so it must be able to build each
		/// implementation type listed below.
		/// </summary>
		internal static void InitializeComServer(IInjectionContainer container)
		{
			// The single shared server object; every registration in this method goes to it.
			var server = ExeCOMServer.Instance;

			#region Publish COM services

			// Initially published COM services.
			server.RegisterServiceFactory<EchoingDataService, IEchoingDataService>(container, "27C2A84B-9503-4FE9-B54B-4DDD68939721");
			// Each call names the implementation first and the COM interface it is exposed through
			// second, followed by the identifier for that pair.
			server.RegisterServiceFactory<RenviDexService, IRenviDexService>(container, "ACF8D70D-9B92-46F5-A565-B352A0B88196");
			// ExtensibilityService through ExtensibilityService6 are separate classes with
			// separate interfaces and GUIDs; revisions 4, 5 and 6 are registered further down, and
			// none of them replaces an earlier one.
			server.RegisterServiceFactory<ExtensibilityService, IExtensibilityService>(container, "F4F5BBD9-53D5-4F0B-B4BE-8C9B7C8DB2EE");
			server.RegisterServiceFactory<ExtensibilityService2, IExtensibilityService2>(container, "C93F770B-44A0-4A48-9B19-5935EB716028");
			server.RegisterServiceFactory<ExtensibilityService3, IExtensibilityService3>(container, "BC377D5C-DC78-4994-ACDC-7689DE1D1615");
			// AuthorizationContext is later joined by AuthorizationContextData,
			// AuthorizationContext2 and AuthorizationContext3, all registered side by side.
			server.RegisterServiceFactory<AuthorizationContext, IAuthorizationContext>(container, "1642D0B3-D97B-4593-B067-E7680E35BD06");
			server.RegisterServiceFactory<ExtensibilityInformation, IExtensibilityInformation>(container, "FBCAED19-B746-4F10-9A79-1EC83F9DE2B3");
			server.RegisterServiceFactory<DocumentOpenDialog, IDocumentOpenDialog>(container, "DAD06ED0-C538-428E-9C7F-62A74839524E");
			server.RegisterServiceFactory<DocumentSaveDialog, IDocumentSaveDialog>(container, "F7707281-9E12-4A46-A7E9-C6429CD3629B");

			// The containers dialog follows the same pattern, with revisions 2 to 6 added in later
			// regions, each under its own GUID.
			server.RegisterServiceFactory<ContainersDialog, IContainersDialog>(container, "6D413522-A586-4EE6-AC20-2D47B06C8D09");
			server.RegisterServiceFactory<EditProfileDialog, IEditProfileDialog>(container, "E81FC4E4-1950-436D-B2F7-B231DC4839EB");
			server.RegisterServiceFactory<ProfileAttributesDialog, IProfileAttributesDialog>(container, "FF4C1BBC-A6FD-4505-8FCE-212B60757BB6");

			#endregion

			#region Publish COM services required by ZentaNor 20.9.1 and up

			// Second revisions of the open and save dialogs sit beside the originals registered
			// above, and both stay published.
			server.RegisterServiceFactory<DocumentOpenDialog2, IDocumentOpenDialog2>(container, "B7457FB5-5D0D-4AD9-BB2E-C8FCF89AB2F0");
			server.RegisterServiceFactory<DocumentSaveDialog2, IDocumentSaveDialog2>(container, "1DCE5EFF-2F23-4D0B-B1FB-1A1FF17B25FA");
			server.RegisterServiceFactory<DocumentBackupDialog, IDocumentBackupDialog>(container, "3463483D-577E-4E69-BE31-51FEAB962958");
			server.RegisterServiceFactory<AuthorizationContextData, IAuthorizationContextData>(container, "2216D67A-B89F-47A1-B61E-59163323C745");
			server.RegisterServiceFactory<DocumentOpenDialogWithAttachments, IDocumentOpenDialogWithAttachments>(container, "98333F3C-6815-4678-9433-F793E7886518");

			#endregion

			#region Publish COM services required by ZentaNor 4.0.2104 and up

			server.RegisterServiceFactory<ContainersDialog2, IContainersDialog2>(container, "BFF7A0F1-5FE9-4B24-93C7-E155C8B1A007");
			// DocumentOperations2 is registered separately further down; this first revision
			// remains for its existing callers.
			server.RegisterServiceFactory<DocumentOperations, IDocumentOperations>(container, "F28E8D74-F5E2-4585-A21B-84587CA6CDBA");
			server.RegisterServiceFactory<SaveAttachmentDialog, ISaveAttachmentDialog>(container, "EB93BC4F-367A-4244-A3B5-3A1A10746557");

			#endregion

			#region Publish COM services required by ZentaNor 4.0.2203 and up

			server.RegisterServiceFactory<ContainersDialog3, IContainersDialog3>(container, "44DC25D7-0709-491A-890C-13ED833E04BF");
			// Every GUID string here must stay unique within this method and unchanged once
			// published, since a COM caller asks for a service by that identifier; this one and
			// the one for ConnectionModeChanged are written in lower case.
			server.RegisterServiceFactory<DocumentAttachmentOperations, IDocumentAttachmentOperations>(container, "2411c6b0-3444-45f4-b716-96328a398abb");

			#endregion

			#region Publish COM services required by ZentaNor 4.0.2212 and up

			server.RegisterServiceFactory<DocumentOperations2, IDocumentOperations2>(container, "B757668B-0A07-47CD-B32A-EB45683A34E6");
			// The third save-dialog revision; DocumentSaveDialogWithSubVersioning is registered
			// later as a separate interface rather than as a further numbered revision.
			server.RegisterServiceFactory<DocumentSaveDialog3, IDocumentSaveDialog3>(container, "35B1B477-C9F9-49F4-B39A-2F8A45ECC51B");

			#endregion

			#region Publish COM services required by ZentaNor 4.0.2309 and up

			server.RegisterServiceFactory<AuthorizationContext2, IAuthorizationContext2>(container, "56ADC749-0FCA-42B9-95B0-ECA8EC2D345C");
			server.RegisterServiceFactory<DataLossPrevention, IDataLossPrevention>(container, "2A4E3030-7D2D-45E2-8EFC-979A4F25EFDB");

			#endregion

			#region Publish COM services required by ZentaNor 4.2303 and up

			server.RegisterServiceFactory<ValidateProfile, IValidateProfile>(container, "69456F80-0C90-4FCE-8D0A-B42282383682");
			server.RegisterServiceFactory<EditProfileDialog2, IEditProfileDialog2>(container, "B6AC9BBB-6186-4BF2-92A4-0A83896E593D");
			server.RegisterServiceFactory<AuthorizationContext3, IAuthorizationContext3>(container, "F4A08114-FBC6-48D2-984D-5038F7D51651");

			#endregion

			#region Publish COM services required by ZentaNor 4.3.2306 and up

			// A single service makes up this region.
			server.RegisterServiceFactory<DocumentDeletedShellDialog, IDocumentDeletedShellDialog>(container, "10EF08F7-EC88-40C8-B279-AA4D1F7DACF7");

			#endregion

			#region Publish COM services required by ZentaNor 4.3.2307 and up

			server.RegisterServiceFactory<ContainersDialog4, IContainersDialog4>(container, "88AA00B5-933C-4B2E-9BBB-F82F3ECD045C");

			#endregion

			#region Publish COM services required by ZentaNor 4.3.2309 and up
			// ExtensibilityService4 arrives in the same region as the save dialog with
			// sub-versioning.
			server.RegisterServiceFactory<ExtensibilityService4, IExtensibilityService4>(container, "9F133529-77E6-4AA2-9B2A-859B4A15FEF4");
			server.RegisterServiceFactory<DocumentSaveDialogWithSubVersioning, IDocumentSaveDialogWithSubVersioning>(container, "838F97EB-13B0-46E4-B537-737F9F6C9FFC");

			#endregion

			#region Publish COM services required by ZentaNor 4.3.2310 and up
			server.RegisterServiceFactory<ExtensibilityService5, IExtensibilityService5>(container, "1A64DFCB-C99E-4A06-91FE-7FA24D6DD549");
			#endregion

			#region Publish COM services required by ZentaNor 4.3.2311 and up
			server.RegisterServiceFactory<UploadDocumentDialog, IUploadDocumentDialog>(container, "0EFCECF4-FBAD-4C16-870A-3B2A7397CD9B");
			#endregion

			#region User Interface version services
			// Unlike the others, this region is not named after a release; it sits between the
			// registrations for 4.3.2311 and 4.3.2404.
			server.RegisterServiceFactory<ContainersDialog5, IContainersDialog5>(container, "4D32B137-A40A-4D55-B4A4-EBB2D7D96CF7");
			#endregion

			#region Publish COM services required by ZentaNor 4.3.2404 and up
			// ContainersDialog6 is the highest containers-dialog revision registered here.
			server.RegisterServiceFactory<ContainersDialog6, IContainersDialog6>(container, "7BEC6538-F308-434E-B875-965A28A0FB77");
			#endregion

			#region Publish COM services required by ZentaNor 4.3.2409 and up
			server.RegisterServiceFactory<ConnectionModeChanged, IConnectionModeChanged>(container, "41690669-31e5-4638-962c-bfc4f57bc42c");
			#endregion
			#region Publish COM services required by ZentaNor 4.3.2507 and up
			server.RegisterServiceFactory<ExtensibilityService6, IExtensibilityService6>(container, "A7DB3D0C-7F45-45B1-AA8E-53F7ACAD6BCC");
			#endregion

			#region Publish COM services required by ZentaNor 4.3.2511 and up
			// The logging service is published through COM in the same way as the dialogs, with
			// its own interface and GUID.
			server.RegisterServiceFactory<SplunkLogging, ISplunkLogging>(container, "5DEC2381-06F5-4F48-AF35-62CA4B8C51E1");
			#endregion

			#region Publish COM services required by ZentaNor 4.3.2601 and up
			// The final registration; the method returns after it without checking any result from
			// the registrations.
			server.RegisterServiceFactory<DocumentsImport, IDocumentsImport>(container, "9F747CF2-908D-4F8D-863B-62F1A75A573F");
			#endregion
		}
	}
}
