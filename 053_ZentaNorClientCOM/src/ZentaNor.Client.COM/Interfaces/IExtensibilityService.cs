/*
 * COM interface for document operations: authorization, save, check-in, check-out, local document
 * info, download, import and profile editing, each at its own dispatch id. Save has a polling
 * counterpart in CheckSaveResult. Version parameters are typed object, so late-bound callers may
 * omit them or pass any variant.
 */
using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("9534976D-A341-42B0-91F2-E53A25701548")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IExtensibilityService
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        [DispId(2)]
        void Save(string fullFilePath, bool addToRecents = true, bool raiseEvent = true);

        [DispId(3)]
        void Checkin(string filePath);

        /// <summary>
        /// When omitted, version defaults to null and addToRecents to true.
        /// </summary>
        [DispId(4)]
        void Checkout(string id, object version = null, bool addToRecents = true);

        [DispId(5)]
        IDocumentInfo GetLocalDocumentInfo(string fullFileName);

        [DispId(6)]
        void Download(string localFolderPath, string docID, object version = null, bool addToRecents = true);

        [DispId(7)]
        void Import(IImportDocumentsRequestCollection importRequests);

        [DispId(8)]
        ISaveResult CheckSaveResult();

        /// <summary>
        /// Both arguments are required here, unlike IEditProfileDialog.Show, where attributes are
        /// optional.
        /// </summary>
        [DispId(9)]
        void EditProfile(string docID,
            IProfileAttributesCollection attributes);
    }
}
