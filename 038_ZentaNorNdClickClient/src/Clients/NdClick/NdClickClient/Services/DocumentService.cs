/*
 * Keeps a local cache of server documents and their attachments, and moves files between that
 * cache and a server API. All state lives in the document list held by documentManager, keyed by
 * envelope id, number, version and an optional attachment id; methods read an entry, act on the
 * file at its Location, and call Save after each change. Downloads fetch metadata, then let
 * CanEchoDocument decide whether an existing local copy can be reused before any download. Uploads
 * may first tie an outside file to a server document, check for a server-side conflict, send the
 * content, refresh metadata and rekey the entry when the server assigns a new version. Deletes
 * either mark an echo-eligible copy as echoed or remove both the file and the entry, and Open
 * passes that removal to the DLP manager as a callback.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using ZentaNor.NdClick.Contracts.Models;
using EmailAttachment = ZentaNor.NdClick.Contracts.Models.EmailAttachment;

namespace ZentaNor.NdClickClient.Services
{
    /// <summary>
    /// Holds no document state of its own: every method goes through documentManager's current
    /// list, so changes made here are seen by the other services that share that manager.
    /// </summary>
    public class DocumentService : IDocumentService
    {
        private readonly INdClickFunctionality ndClickFunctionality;
        private readonly IFileManager fileManager;
        private readonly IDocumentManager documentManager;
        private readonly IDocumentFunctions documentFunctions;
        private readonly IApiClient apiClient;
        private readonly IHelperFunctions helperFunctions;
        private readonly IDLPManager dlpManager;
        private readonly INdClickLogger Logger;
        private readonly IFileCacheManager fileCacheManager;

        /// <summary>
        /// Placeholders for the cabinet's email attachment name pattern, filled in by
        /// GetEmailAttachmentName; because "%v" is a prefix of "%vs" and "%vn", the longer macros
        /// are replaced first there.
        /// </summary>
        private const string DOCUMENT_NAME_MACROS = "%n";
        private const string DOCUMENT_ID_MACROS = "%i";
        private const string DOCUMENT_VERSION_MACROS = "%v";
        private const string DOCUMENT_SUBVERSION_MACROS = "%vs";
        private const string DOCUMENT_VERSION_NAME_MACROS = "%vn";

        public DocumentService(INdClickFunctionality ndClickFunctionality, IFileManager fileManager, IDocumentManager documentManager, IDocumentFunctions documentFunctions, IApiClient apiClient, IHelperFunctions helperFunctions, INdClickLogger logger, IDLPManager dlpManager, IFileCacheManager fileCacheManager)
        {
            this.ndClickFunctionality = ndClickFunctionality;
            this.fileManager = fileManager;
            this.documentManager = documentManager;
            this.documentFunctions = documentFunctions;
            this.apiClient = apiClient;
            this.helperFunctions = helperFunctions;
            this.dlpManager = dlpManager;
            this.Logger = logger;
            this.fileCacheManager = fileCacheManager;
        }

        public string List()
        {
            // Returns only the entries (the dictionary's values), not their keys, as a JSON array.
            Logger.Debug("Document List call was received");

            return JsonConvert.SerializeObject(documentManager.GetDocumentsFromCurrentDocumentList().Values);
        }

        public dynamic Print(string doc, int num, int ver, int copies,string batch)
        {
            // Looks up by envelope, number and version only, so attachments are never matched
            // here.
            var document = documentManager.GetDocumentFromCurrentDocumentList(doc, num, ver);

            if (document == null)
            {
                Logger.Debug("Document PrintFile call failed, the document was not in the local document list");
                // A missing entry is reported as a result object rather than thrown, unlike Info,
                // Open and Delete, which throw ArgumentException.
                return new { result = false, error = "The document wasn't found in the local document list" };
            } 

            return fileManager.PrintFile(doc, ver, document.Location, copies, batch); 
        }

        public async Task<dynamic> DownloadAsync(string doc, int num, int ver, string attachmentId)
        {
            // The echo setting is read once here and only affects regular documents; the
            // attachment path always asks for metadata without the Echo attribute.
            bool echo = ndClickFunctionality.Echoing();

            if (string.IsNullOrWhiteSpace(attachmentId))
            {
                Logger.Debug("Document Download call for regular document");

                return await DownloadDocument(doc, num, ver, echo);
            }

            Logger.Debug("Document Download call for an attachment");

            // Trimmed so the key built for the attachment matches the one that DownloadAttachment
            // stores.
            attachmentId = attachmentId.Trim();

            return await DownloadAttachment(doc, attachmentId, num, ver);
        }


        public dynamic CreateFile(string ext, string name)
        {
            // The user and host of the current list are passed on, so the new file is created
            // under the same per-user, per-host area as downloaded documents.
            LocalDocumentList LocalDocList = documentManager.GetCurrentDocumentList();

            string user = LocalDocList.User;
            string host = LocalDocList.Host;

            string location = fileManager.CreateFile(ext, name, user, host);

            // An empty or whitespace location from the file manager is the only failure signal; no
            // exception is expected.
            if (string.IsNullOrWhiteSpace(location))
            {
                Logger.Debug(name + " wasn't created");

                return new { error = "The file wasn't created" };
            }

            Logger.Debug("Document CreateFile call succeeded");

            return new { result = location };
        }

        public IEnumerable<DocumentTypeInfo> GetFileTypes()
        {
            return fileManager.GetFileTypes();
        }

        public dynamic SelectForImport(bool selectFolder, bool jsonFormat)
        {
            // The cast requires the file manager to return a List<object>; any other type throws
            // InvalidCastException before anything is logged.
            var selectedFiles = (List<object>)fileManager.SelectForImport(selectFolder, jsonFormat);
            var output = JsonConvert.SerializeObject(selectedFiles);
            Logger.Debug($"SelectForImport call succeeded, selectFolder: {selectFolder}");
            return output;
        }

        public dynamic Email(string body)
        {
            // The body is JSON for an EmailObject; Documents and To may be null, and both cases
            // are handled below by sending an email with no attachments or an empty To line.
            EmailObject email = JsonConvert.DeserializeObject<EmailObject>(body);

            var ndDocs = email.Documents;

            List<EmailAttachment> attachments = new List<EmailAttachment>();

            NdCabinetSettings cabinetSettings = null;

            LocalDocumentList localDocList = documentManager.GetCurrentDocumentList();


            if (ndDocs != null && ndDocs.Any())
            {
                // Cabinet settings are taken from the first document only and then used to name
                // every attachment. If that first document is not in the local list, no pattern is
                // applied and the plain file names are used.
                var firstNdDoc = ndDocs.First();
                var localDoc = localDocList.GetDocument(firstNdDoc.EnvelopeId, firstNdDoc.DocumentNum, firstNdDoc.Version, firstNdDoc.AttachmentId);
                if (localDoc != null)
                {
                    // Blocks on the task's Result, so this method waits synchronously for the
                    // settings call.
                    cabinetSettings = apiClient.Cabinet.Settings(localDoc.CabinetId).Result;
                }
 
                foreach (var ndDoc in ndDocs)
                {
                    LocalDocument LocalVersion = localDocList.GetDocument(ndDoc.EnvelopeId, ndDoc.DocumentNum, ndDoc.Version, ndDoc.AttachmentId);
                    if (LocalVersion == null)
                    {
                        Logger.Debug("Document is not in the local document list");

                        // A single missing document aborts the whole email, so no mail is sent
                        // even when the other documents are local.
                        throw new ArgumentException("Document not in local document list");
                    }

                    string versionName = string.Empty, versionLabel = string.Empty;
                    try
                    {
                        // If VersionInfo returns null, the null-conditional leaves
                        // versionInformation null, and the next line's NullReferenceException is
                        // caught below. Either way, name and label stay empty and the email goes
                        // ahead.
                        var versionInformation = apiClient.Document.VersionInfo(LocalVersion.EnvId, ndDoc.Version.ToString())?.Result;
                        versionName = versionInformation.VersionName;
                        versionLabel = versionInformation.VersionLabel;
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Could not get document version info");
                    }

                    // The name is built from the cached file's path and the cabinet's pattern. For
                    // example, with label "3.2" and pattern "%n v%v", the file "Report
                    // 1234-5678-9012.docx" becomes "Report v3.docx".
                    var attachmentName = GetEmailAttachmentName(
                        LocalVersion.Location,
                        cabinetSettings?.EmailSettings?.AttachmentNamePattern,
                        LocalVersion.Info.DocId,
                        versionLabel,
                        versionName);

                    // The attachment is given a file path by the cache manager from the display
                    // name and the local copy, and that path, not the working copy's Location, is
                    // what gets attached.
                    var fullFileName = fileCacheManager.CreateUniqueAttachmentByNameAndSource(
                        attachmentName,
                        LocalVersion.Location,
                        false,
                        null);

                    // Each attachment carries the full path to attach, the display name, and the
                    // envelope id of its document.
                    attachments.Add(new EmailAttachment(fullFileName, attachmentName, LocalVersion.Info.EnvId));
                }
            } 

            var stringToRecipientsList = email.To;

            StringBuilder toLine = new StringBuilder();

            if (stringToRecipientsList != null)
            {
                foreach (var s in stringToRecipientsList)
                {
                    // Each recipient is followed by a semicolon, so ["a@x", "b@x"] becomes
                    // "a@x;b@x;", and a null or empty list gives an empty string.
                    toLine.Append($"{s};");
                }
            }

            var subject = email.Subject;
            var html = email.Html;
            var plain = email.Plain;

            var result = ndClickFunctionality.Email(attachments, toLine.ToString(), subject, html, plain);
            Logger.Debug("Document Email call succeeded");
            return result;
        }

        public LocalDocument Info(string doc, int num, int ver)
        {
            // Looks up a regular document only, with no attachment id.
            LocalDocument LocalVersion = documentManager.GetCurrentDocumentList().GetDocument(doc, num, ver);

            if (LocalVersion == null)
            {
                Logger.Debug("Document is not in the local document list");

                throw new ArgumentException("Document not in local document list");
            }

            // Info.Attributes must be set on the entry, or building this log message throws.
            Logger.Debug("Document Info call succeeded for " + LocalVersion.Info.Attributes.Name);

            return LocalVersion;
        }


        public dynamic Open(string doc, string attachmentId, int num, int openMode, int ver)
        {
            string key;

            // Unlike the other lookups, this one uses an explicit key and TryGetValue on
            // Documents, so attachments and regular documents are found through the same
            // dictionary.
            LocalDocumentList LocalDocList = documentManager.GetCurrentDocumentList();

            if (string.IsNullOrWhiteSpace(attachmentId))
            {
                key = LocalDocList.CreateDocumentKey(doc, num, ver);
            }
            else
            {
                // Trimmed so that the key matches the one stored by DownloadAttachment, which is
                // built from the trimmed id.
                attachmentId = attachmentId.Trim();

                key = LocalDocList.CreateAttachmentKey(doc, num, ver, attachmentId);
            }

            if (!LocalDocList.Documents.TryGetValue(key, out var LocalVersion))
            {
                Logger.Debug("Document is not in the local document list");

                throw new ArgumentException("Document not in list");
            }

            // An entry can exist without a file path; such a document cannot be opened and is
            // rejected with ArgumentException.
            if (string.IsNullOrWhiteSpace(LocalVersion.Location))
            {
                Logger.Debug("Document is not downloaded, but is in local document list");

                throw new ArgumentException("Document not downloaded");
            }

            if (helperFunctions.EndsInProhibitedExtension(LocalVersion.Location))
            {
                Logger.Debug("Attempted to Open file with bad extension, file " + LocalVersion.Location);

                // A prohibited extension returns result = false instead of throwing, and DLP
                // tracking is not started for it.
                return new { result = false };
            }

            // An already open file is not opened a second time, but DLP setup below still runs for
            // it.
            if (!fileManager.IsOpen(LocalVersion.Location))
            {
                try
                {
                    documentFunctions.OpenLocalFile(LocalVersion, openMode);
                }
                catch (Exception e)
                {
                    // Open failures are shown to the user and logged, not thrown, so the call
                    // still returns result = true.
                    ndClickFunctionality.ShowErrorMessage(e.Message);
                    Logger.Error(e, "Unable to open document " + LocalVersion.Location);
                }
            }

            // DeleteDLPDocument is given to the DLP manager as its delete callback, so the manager
            // can remove a tracked file and its list entry through DeleteDocument.
            dlpManager.InitDLPManager(DeleteDLPDocument);
            dlpManager.StartTrackingChangesIfNeeded(LocalVersion);

            Logger.Debug($"Document Open call succeeded");

            return new { result = true };
        }

        public dynamic DocumentOpened(string doc, int num, int ver)
        {
            LocalDocument LocalVersion = documentManager.GetCurrentDocumentList().GetDocument(doc, num, ver);

            if (LocalVersion == null)
            {
                Logger.Debug("Document is not in the local document list");

                throw new ArgumentException("Document not in local document list");
            }

            Logger.Debug("Document DocumentOpened call succeeded");

            // Reports the file's last access time in UTC, which the file system updates when the
            // file is read, not only when it is opened by this client.
            return new { lastopened = File.GetLastAccessTimeUtc(LocalVersion.Location) };
        }

        public dynamic DocumentIsOpen(string doc, int num, int ver, string attachmentId)
        {
            LocalDocument LocalVersion = documentManager.GetCurrentDocumentList().GetDocument(doc, num, ver, attachmentId);

            if (LocalVersion == null)
            {
                Logger.Debug("Document is not in the local document list");

                throw new ArgumentException("Document not in local document list");
            }

            Logger.Debug("Document DocumentIsOpen call succeeded for " + LocalVersion.Info.Attributes.Name);

            // Uses documentFunctions.FileIsOpen, whereas Open and CanEchoDocument ask
            // fileManager.IsOpen.
            return new { isOpen = documentFunctions.FileIsOpen(LocalVersion.Location) };
        }

        //Opted to choose localization for latency instead of consistency for speed
        public dynamic LastModified(string doc, int num, int ver)
        {
            LocalDocument LocalVersion = documentManager.GetCurrentDocumentList().GetDocument(doc, num, ver);

            if (LocalVersion == null)
            {
                Logger.Debug("Document is not in the local document list");

                throw new ArgumentException("Document not in local document list");
            }

            // reallymodified comes from NeedsUpload, while lastmodified is only the file system's
            // write time, so a file that was touched but not changed can show a new time with
            // reallymodified false.
            var needsUpload = documentFunctions.NeedsUpload(LocalVersion);
            Logger.Debug("Document LastModified call succeeded");
            return new { lastmodified = File.GetLastWriteTimeUtc(LocalVersion.Location), reallymodified = needsUpload };
        }

        //Opted to choose localization for latency instead of consistency for speed
        public dynamic Size(string doc, int num, int ver)
        {
            LocalDocument LocalVersion = documentManager.GetCurrentDocumentList().GetDocument(doc, num, ver);

            if (LocalVersion == null)
            {
                Logger.Debug("Document is not in the local document list");

                throw new ArgumentException("Document not in local document list");
            }

            // FileInfo.Length is the size in bytes, and reading it throws FileNotFoundException if
            // the entry's file is gone.
            FileInfo info = new FileInfo(LocalVersion.Location);

            Logger.Debug("Document DocumentOpened call succeeded");
            return new { size = info.Length };
        }

        public dynamic Forget(string doc, int num, int ver, string attachmentId)
        {
            string key;

            LocalDocumentList LocalDocList = documentManager.GetCurrentDocumentList();

            if (string.IsNullOrWhiteSpace(attachmentId))
            {
                // The key is built separately from the lookup below; both must match for TryRemove
                // to succeed, and a mismatch returns result = false.
                key = LocalDocList.CreateDocumentKey(doc, num, ver);
            }
            else
            {
                key = LocalDocList.CreateAttachmentKey(doc, num, ver, attachmentId);
            }

            LocalDocument LocalVersion = LocalDocList.GetDocument(doc, num, ver, attachmentId);

            if (LocalVersion == null)
            {
                Logger.Debug("Document is not in the local document list, nothing to forget.");

                // Forgetting an unknown document counts as success, so repeated calls are
                // harmless.
                return new { result = true };
            }

            try
            {
                // Only clears the read-only flag; the file itself is left on disk. A missing file
                // would throw FileNotFoundException, since only UnauthorizedAccessException is
                // caught.
                File.SetAttributes(LocalVersion.Location, FileAttributes.Normal);
            }
            catch (UnauthorizedAccessException){}

            bool ret = LocalDocList.Documents.TryRemove(key, out var unused);
            documentManager.Save();

            Logger.Debug(LocalVersion.Location + " was forgotten and removed from Local Document List");
            
            return new { result = ret };
        }

        public dynamic ForgetPaths(string body)
        {
            // The body is JSON shaped as {"files": ["path1", "path2"]}, and each path is matched
            // by a key built from the path alone.
            dynamic pathsList = JsonConvert.DeserializeObject<object>(body);

            var files = JArray.FromObject(pathsList.files);

            if (files != null)
            {
                foreach (var path in files)
                {
                    string convertedPath = (string)path;
                    try
                    {
                        // The list is fetched and saved again for each path, so a failure on one
                        // path leaves the earlier removals saved and the loop goes on.
                        var list = documentManager.GetCurrentDocumentList();
                        list.Documents.TryRemove(list.CreateDocumentKey(convertedPath), out _);
                        documentManager.Save();
                        Logger.Debug(convertedPath + " was removed from the Local Document List");
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Failure to remove " + convertedPath + " from list.");
                    }
                }
            }

            // Always reports success; failures on single paths are only logged.
            return new { result = true };
        }

        public async Task<dynamic> UploadAsync(string doc, int num, int ver, bool newver, string location, string description, string verName, bool official, bool allocatesubversion)
        {
            LocalDocumentList LocalDocList = documentManager.GetCurrentDocumentList();

            LocalDocument newLocalDoc = LocalDocList.GetDocument(doc, num, ver);

            // With no new version asked for and no local change, the call returns early without
            // contacting the server. A null entry skips this check and the extension check below.
            if (!newver && newLocalDoc != null && !documentFunctions.NeedsUpload(newLocalDoc))
            {
                Logger.Debug("No changes to upload for file: " + newLocalDoc.Location);
                return new { result = true, newver = ver, isnewver = newver };
            }

            if (newLocalDoc != null && helperFunctions.EndsInProhibitedExtension(newLocalDoc.Location))
            {
                Logger.Debug("Attempted to upload bad file type.  File " + newLocalDoc.Location);

                return new { result = false};
            }

            //This is the case where no local association of the file was made.  This could be an embedded object or for a brand new version of the file that is not currently local, so we create one.
            if (location != null && newLocalDoc == null)
            {
                // An outside file, for example an embedded object, has no entry yet, so one is
                // built and added. NewDocumentUploaded lets DeleteDocument drop the entry even
                // when the file itself cannot be removed.
                newLocalDoc = await NewDocumentAssociation(newLocalDoc, location, doc, num, ver);
                newLocalDoc.NewDocumentUploaded = true;
            }

            newLocalDoc.DocNum = num;
            // Slashes in the envelope id become colons, so "abc/def" is stored as "abc:def".
            newLocalDoc.EnvId = doc.Replace('/', ':');

            if (!newver)
            {
                // For a new version the old version number is kept until the server returns the
                // real one below.
                newLocalDoc.Version = ver;
            }

            bool downloadLatest = false;

            NdDocumentStat putDocumentResult;

            try
            {
                bool contentServerSupported = newLocalDoc.Info.Status?.ContentServerSupported ?? false;

                string envId = newLocalDoc.EnvId;

                // The server id needs the "|number" suffix, so "abc:def" with number 3 becomes
                // "abc:def|3", while an id that already holds "|" is used as is.
                if (!envId.Contains("|"))
                {
                    envId += "|" + newLocalDoc.DocNum;
                }

                // The conflict check runs only when overwriting an existing version from the local
                // list, not for new versions or outside files.
                if (!newver && string.IsNullOrWhiteSpace(location))
                {
                    List<OptionalAttributes> oaListCheckForConflict = new List<OptionalAttributes>
                {
                     OptionalAttributes.Versions,
                     OptionalAttributes.Status,
                    };

                    var docInfoForCheck = await apiClient.Document.GetDocumentInfo($"{doc}|{num}", oaListCheckForConflict, null);

                    contentServerSupported = docInfoForCheck.Status.ContentServerSupported;

                    // SingleOrDefault throws if the server or the cached info lists the same
                    // version number twice.
                    var versionInfoUploading = docInfoForCheck.Versions.Versions.SingleOrDefault(verNum => verNum.Number == ver);
                    var localVersion = newLocalDoc.Info.Versions.Versions.SingleOrDefault(verNum => verNum.Number == ver);

                    // A different server Modified time for the version means it changed on the
                    // server since this copy was cached. The local content is then uploaded as a
                    // new version, and version ver is downloaded again afterwards.
                    if (!versionInfoUploading.Modified.Equals(localVersion.Modified))
                    {
                        newver = true;
                        downloadLatest = true;

                    }

                }

                // A modified time is sent only for outside files, and addToRecent below is set
                // only when no outside location was given.
                var fileModifiedDate = string.IsNullOrWhiteSpace(location) ? default(DateTime?) : File.GetLastWriteTimeUtc(newLocalDoc.Location);
                // The repository comes from the cached locations if present; otherwise a
                // Locations-only info call is made and waited on synchronously.
                var repositoryGuid = newLocalDoc.Info.Locations?.Repositories?.FirstOrDefault()?.Guid ?? apiClient.Document.GetDocumentInfo(envId, new List<OptionalAttributes> { OptionalAttributes.Locations }, null)?.Result?.Locations?.Repositories?.FirstOrDefault()?.Guid;

                // Both the outer task and the inner Result are awaited by blocking, so this waits
                // synchronously for the server's reply to the put.
                putDocumentResult = apiClient.Document.PutDocument(newver, envId, addToRecent: string.IsNullOrWhiteSpace(location),
                    version: ver, docLocation: newLocalDoc.Location, repositoryId: repositoryGuid, description: description, extension: newLocalDoc.Info.Attributes.Ext, contentServerSupported: contentServerSupported, isSubVersion: allocatesubversion, verName: verName, isOfficial: official, modified: fileModifiedDate).Result.Result;


                // Metadata is fetched again after the put so the entry reflects the server's new
                // version list, status and locations.
                List<OptionalAttributes> oaList = new List<OptionalAttributes>
                {
                     OptionalAttributes.StandardAttributes,
                     OptionalAttributes.Versions,
                     OptionalAttributes.Status,
                     OptionalAttributes.Locations,
                };

                if (newLocalDoc.IsAttachment)
                {
                    oaList.Add(OptionalAttributes.Attachments);
                    oaList.Add(OptionalAttributes.DocumentAttachments);
                }

                if (ndClickFunctionality.Echoing() && string.IsNullOrWhiteSpace(location))
                {
                    // The Echo attribute is asked for only when echoing is on and the file came
                    // from the local list; an outside file's status keeps whatever the server
                    // returns without it.
                    oaList.Add(OptionalAttributes.Echo);
                }
                var docInfo = await apiClient.Document.GetDocumentInfo($"{doc}|{num}", oaList, null);

                if (!string.IsNullOrWhiteSpace(location))
                {
                    try
                    {
                        // For an outside file the server's modified date is set to the file's own
                        // write time in UTC, keeping the server's creator and creation date; a
                        // failure here is logged and does not fail the upload.
                        DateTime currentFileModifiedDate = File.GetLastWriteTime(newLocalDoc.Location);

                        var docInfoStat = new NdDocumentInformation
                        {
                            DocInfo = new NdDocumentStat
                            {
                                ModifiedDate = currentFileModifiedDate.ToUniversalTime(),
                                ModifiedBy = docInfo.Attributes.CreatedByGuid,
                                CreatedBy = docInfo.Attributes.CreatedByGuid,
                                CreatedDate = docInfo.Attributes.Created
                            }
                        };

                        await apiClient.Document.PutCreModInfo(envId, docInfoStat);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "PutCreModInfo call failed.");
                    }
                }

                // Replacing Info before Save keeps the persisted entry in step with the server
                // after a successful put.
                newLocalDoc.Info = docInfo;

                documentManager.Save();

                Logger.Debug("Upload complete, List saved");
            }
            catch (Exception e)
            {
                if (!string.IsNullOrWhiteSpace(location))
                {
                    // For an outside file the entry added by NewDocumentAssociation is removed, so
                    // a failed upload leaves no half-made association behind. Entries from the
                    // local list are kept.
                    LocalDocList.Documents.TryRemove(LocalDocList.CreateDocumentKey(doc, num, ver), out LocalDocument tempRemoved);
                }

                documentManager.Save();

                Logger.Error(e, "PutDocument call failed for " + newLocalDoc.Location + ".");

                throw;
            }

            if (downloadLatest)
            {
                // Runs after the conflict case's new-version upload and writes the server's copy
                // of version ver back to the local location.
                await apiClient.Document.Download(newLocalDoc.Location, doc, ver, num, null, true);

            }

            if (putDocumentResult != null)
            {
                if (putDocumentResult.NewVersion != null)
                {
                    int versionNumber = putDocumentResult.NewVersion.Value;
                    // The old path is read before Version changes, because GetFileLocation depends
                    // on the entry. For example, when ver 2 comes back as new version 3, the entry
                    // is rekeyed from version 2 to version 3 and its file is moved to the path for
                    // version 3.
                    string tempLocation = Path.GetFullPath(LocalDocList.GetFileLocation(newLocalDoc));
                    newLocalDoc.Version = versionNumber;
                    LocalDocList.Documents.TryRemove(LocalDocList.CreateDocumentKey(doc, num, ver), out LocalDocument removedVersion);
                    LocalDocList.Documents.TryAdd(LocalDocList.CreateDocumentKey(doc, num, versionNumber), newLocalDoc);
                    // Location is cleared before GetFileLocation is asked for the target path, in
                    // the same order NewDocumentAssociation uses when it moves a file.
                    newLocalDoc.Location = null;
                    File.Move(tempLocation, LocalDocList.GetFileLocation(newLocalDoc));
                    newLocalDoc.Location = LocalDocList.GetFileLocation(newLocalDoc);
                    documentManager.Save();
                    Logger.Debug($"Document Upload call succeeded for {newLocalDoc.Info.Attributes.Name} to version {versionNumber}");
                    return new { result = true, newver = versionNumber, isnewver = newver };
                }
            }

            // A put with no new version keeps the requested version number; a null put result is
            // reported as failure.
            if (putDocumentResult != null)
            {
                Logger.Debug($"Document Upload call succeeded for {newLocalDoc.Info.Attributes.Name} to version {ver}");
                return new { result = true, newver = ver, isnewver = newver };
            }

            Logger.Debug("Document Upload call returned false");
            return new { result = false };
        }

        public dynamic Delete(string doc, int num, int ver, string attachmentId, dynamic args)
        {
            var LocalDocList = documentManager.GetCurrentDocumentList();
            LocalDocument LocalVersion = LocalDocList.GetDocument(doc, num, ver, attachmentId);

            if (LocalVersion == null)
            {
                Logger.Debug("Document is not in the local document list");

                throw new ArgumentException("Document not in local document list");
            }

            // An echo-eligible document is not deleted. Its file stays on disk and is only flagged
            // as Echoed, so a later download can reuse it through CanEchoDocument. Attachments and
            // DLP-prohibited copies are always removed.
            if (!LocalVersion.IsAttachment && ndClickFunctionality.Echoing() && LocalVersion.Info.Status != null && LocalVersion.Info.Status.Echo && !LocalVersion.DLPProhibited)
            {
                Logger.Debug($"Echoing is enabled for {LocalVersion.Location}.");
                LocalVersion.Echoed = true;
                documentManager.Save();
                return new { result = true };
            }

            return new { result = DeleteDocument(LocalVersion, doc, args) };

        }

        private async Task<LocalDocument> NewDocumentAssociation(LocalDocument localDoc, string location, string doc, int num, int ver)
        {
            // The path is made absolute so the substring checks below compare full paths.
            location = Path.GetFullPath(location);
            location = location.Trim();

            localDoc = new LocalDocument { Location = location };

            bool createBlankDoc = false;

            LocalDocumentList localDocList = documentManager.GetCurrentDocumentList();

            // The file counts as being inside the client's own storage only when its path contains
            // the list's host, user and storage root; only such files are moved to the standard
            // location.
            if (localDoc.Location.Contains(localDocList.Host) && localDoc.Location.Contains(localDocList.User) && localDoc.Location.Contains(ndClickFunctionality.GetFileStorageLocation()))
            {
                createBlankDoc = true;
            }

            DocumentModel docInfo;

            try
            {
                List<OptionalAttributes> oaList = new List<OptionalAttributes>
                        {
                             OptionalAttributes.StandardAttributes,
                             OptionalAttributes.Versions,
                             OptionalAttributes.Status,
                        };

                // A failed info call is logged and rethrown, and no entry is added.
                docInfo = await apiClient.Document.GetDocumentInfo($"{doc}|{num}", oaList, null);
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetDocumentInfo call failed for " + location + ".");

                throw;
            }

            localDoc.Info = docInfo;
            localDoc.Version = ver;

            if (createBlankDoc)
            {
                localDoc.Location = null;

                // Location is cleared first so that GetFileLocation returns the standard path for
                // this document and version, and the file is then renamed to it.
                File.Move(location, localDocList.GetFileLocation(localDoc));
                localDoc.Location = localDocList.GetFileLocation(localDoc);
            }

            // Echo is turned off for new associations, so Delete removes such a file instead of
            // keeping it as an echo copy.
            localDoc.Info.Status.Echo = false;

            Logger.Debug(location + " was removed from the Local Document List");

            // TryAdd keeps an existing entry under the same key, but the new entry is still
            // returned and changed by UploadAsync.
            localDocList.Documents.TryAdd(localDocList.CreateDocumentKey(doc, num, ver), localDoc);
            Logger.Debug(localDoc.Info.Attributes.Name + " was added to the Local Document List");
            documentManager.Save();
            Logger.Debug("Associated " + location + " with existing document.  Replaced ID");
            return localDoc;
        }



        private async Task<dynamic> DownloadDocument(string doc, int num, int ver, bool echo)
        {
            // Throws, after logging in GetDocumentInfo, if the document is missing or version ver
            // is not on the server.
            DocumentModel docInfo = await GetDocumentInfo(doc, num, ver, echo, false);

            if (!documentFunctions.ValidFileExtension(docInfo.Attributes.Ext, doc))
            {
                Logger.Debug("Unable to download document due to invalid extension");

                return new { error = "Unable to download due to bad extension." };
            }

            LocalDocumentList localDocList = documentManager.GetCurrentDocumentList();
            // Builds the entry and its target path without adding it to the list; it is added
            // below only after a real download.
            LocalDocument docInList = documentFunctions.CreateNewLocalDocument(localDocList, doc, ver, docInfo);

            Logger.Debug("Checking if " + docInfo.Attributes.Name + " can be echoed");

            // When CanEchoDocument finds a usable local copy, the list entry already present is
            // kept, and only the path is returned.
            if (CanEchoDocument(localDocList, docInList)) 
            {
                Logger.Debug("Able to echo " + docInfo.Attributes.Name);

                return new { result = docInList.Location };
            }

            try
            {
                await apiClient.Document.Download(docInList.Location, doc, ver, num, null, true);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Document Download call failed for " + docInList.Location);

                throw;
            }

            //Must set created date to current time since Download doesn't modify this property
            File.SetCreationTime(docInList.Location, DateTime.UtcNow);
            File.SetLastWriteTimeUtc(docInList.Location, ndClickFunctionality.GetCreatedTime(docInList.Location));
            // Tags the file with the document id and version through extended attributes.
            ndClickFunctionality.WriteExtendedAttributes(docInList.Location, docInList.Info.DocId, docInList.Version.ToString());

            // The indexer replaces any existing entry under this key, unlike the attachment path
            // below, which uses TryAdd.
            documentManager.GetDocumentsFromCurrentDocumentList()[documentManager.CreateDocumentKey(doc, num, ver)] = docInList;

            documentManager.Save();

            Logger.Debug("Document Download call succeeded for " + docInList.Location + ". " + docInList.Location + " was added to the Local Document List");

            return new { result = docInList.Location };
        }

        private async Task<dynamic> DownloadAttachment(string doc, string attachmentId, int num, int ver)
        {
            // The echo setting is not passed for attachments, and GetDocumentInfo skips the
            // version check when isAttachment is true.
            DocumentModel docInfo = await GetDocumentInfo(doc, num, ver, false, true);

            if (!documentFunctions.ValidFileExtension(docInfo.Attributes.Ext, doc))
            {
                return new { error = "Unable to download due to bad extension." };
            }

            if (docInfo.DocumentAttachments != null)
            {
                // Replaces the metadata with the attachment's own; a null result means the id
                // matched no attachment of this document.
                docInfo = documentFunctions.SetAttachmentInfo(docInfo, doc, num, ver, attachmentId);

                if (docInfo == null)
                {
                    Logger.Debug("Attempted to download attachment with bad id.");

                    return new { error = "Unable to download due to bad attachment id." };
                }
            }

            LocalDocumentList localDocList = documentManager.GetCurrentDocumentList();
            // The envelope id from the attachment's metadata is used, and the trailing true makes
            // the new entry an attachment.
            LocalDocument docInList = documentFunctions.CreateNewLocalDocument(localDocList, docInfo.EnvId, ver, docInfo, true);

            if(CanEchoDocument(localDocList, docInList, attachmentId))
            {
                return new { result = docInList.Location };
            }

            try
            {
                await apiClient.Document.DownloadAttachment(docInList.Location, doc, attachmentId, num, ver);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Document Download call failed for " + docInList.Location);

                throw;
            }

            //Must set created date to current time since Download doesn't modify this property
            File.SetCreationTime(docInList.Location, DateTime.UtcNow);
            // The write time is set from the file's creation time, where the document path above
            // uses GetCreatedTime.
            File.SetLastWriteTimeUtc(docInList.Location, File.GetCreationTimeUtc(docInList.Location));

            var key = documentManager.CreateAttachmentKey(doc, num, ver, attachmentId);

            // TryAdd leaves an existing entry for the same key in place.
            localDocList.Documents.TryAdd(key, docInList);
            
            documentManager.Save();

            Logger.Debug("Document Download call succeeded for " + docInList.Location + ". " + docInList.Location + " was added to the Local Document List");

            return new { result = docInList.Location };
        }

        /// <summary>
        /// Returns true when the existing local copy can be handed back instead of downloading. On
        /// false it has removed the old entry where needed, and the caller then downloads to
        /// newLocalDoc.Location. It may also rename or move the old file.
        /// </summary>
        private bool CanEchoDocument(LocalDocumentList LocalDocList, LocalDocument newLocalDoc, string attachmentId = null)
        {
            try
            {
                LocalDocument docInList;

                if (!newLocalDoc.IsAttachment)
                {
                    docInList = LocalDocList.GetDocument(newLocalDoc.EnvId, newLocalDoc.DocNum, newLocalDoc.Version);
                }
                else
                {
                    docInList = LocalDocList.GetDocument(newLocalDoc.EnvId, newLocalDoc.DocNum, newLocalDoc.Version, attachmentId);
                }

                // An entry whose file is gone is dropped from the list first, and the rest of the
                // method treats the document as not present.
                if (docInList != null && !File.Exists(docInList.Location))
                {
                    DeleteDocumentFromLocalList(docInList, docInList.EnvId, new { num = docInList.DocNum, ver = docInList.Version, attachmentId });
                    docInList = null;
                }

                if (docInList != null)
                {
                    // The fresh server status is copied to the kept entry, so echo flags reflect
                    // the server.
                    docInList.Info.Status = newLocalDoc.Info.Status;
                }

                bool renamed = false;

                if (docInList != null && newLocalDoc != null && docInList.Location != newLocalDoc.Location)
                {
                    // check if other application/process is using the file to rename the file for easier recovery
                    try
                    {
                        //case when unable to access file when trying to rename
                        //in that case return new file to prevent data loss
                        renamed = true;
                        File.Move(docInList.Location, newLocalDoc.Location);
                    }
                    catch (IOException)
                    {
                        Logger.Debug($"{newLocalDoc.Location} can not be renamed");
                    }
                }

                // An open file that was not moved is reused as is, and its content is not compared
                // with the server.
                if (docInList != null && fileManager.IsOpen(newLocalDoc.Location) && !renamed)
                {
                    Logger.Debug($"{newLocalDoc.Location} is currently open.  The echoed copy will be used.");

                    return true;
                }

                //In Echo mode the document existing isn't enough, the file must still exist
                if (docInList != null && File.Exists(newLocalDoc.Location))
                {
                    //Attachments don't have modified values, this is the best we can do.
                    if (newLocalDoc.IsAttachment)
                    {
                        // For attachments, an existing file is reused without any date comparison.
                        return true;
                    }

                    DateTime newDocFileModified = File.GetLastWriteTimeUtc(newLocalDoc.Location);
                    DateTime newDocFileCreated = ndClickFunctionality.GetCreatedTime(newLocalDoc.Location);
                    // Reuse clears the Echoed flag set by Delete.
                    docInList.Echoed = false;


                    //most recent local changes

                    if (docInList.Info.Attributes.Modified > newDocFileModified)
                    {

                        Logger.Debug($"{newLocalDoc.Location} changes on local machine were already uploaded.  Safe to replace.");
                        if (newLocalDoc.Info.Attributes.Modified == docInList.Info.Attributes.Modified && !renamed)
                        {
                            Logger.Debug($"{newLocalDoc.Location} on local machine is same as server version.");


                            return true;
                        }

                        //User downloaded new version and has been changed on the server the copy that he has exist.
                        else
                        {
                            Logger.Debug($"{newLocalDoc.Location} on local machine is older than server version.");

                            // The stale entry is removed, and the method then falls through to
                            // return false, so the caller downloads afresh.
                            LocalDocList.Documents.TryRemove(documentManager.CreateDocumentKey(
                                newLocalDoc.EnvId, newLocalDoc.DocNum, newLocalDoc.Version), out LocalDocument removedDoc);
                            documentManager.Save();
                            //Download new version from the server.

                        }
                    }

                    //else part of  (locally uploaded and downloaded them) the downloaded file and locally updated metadata are the same
                    else if (newDocFileCreated.Equals(newDocFileModified))
                    {
                        //Document is same -> downloaded version is the same.
                        if (newLocalDoc.Info.Attributes.Modified == docInList.Info.Attributes.Modified && !renamed)
                        {
                            Logger.Debug($"{newLocalDoc.Location} on local machine is same as server version.");


                            return true;
                        }

                        //User downloaded previous version, whos metadata has been changed on the server. Previous version exists,but metadata a couple of versions old
                        else
                        {

                            Logger.Debug($"{newLocalDoc.Location} on local machine is older than server version.");


                            LocalDocList.Documents.TryRemove(documentManager.CreateDocumentKey(
                                newLocalDoc.EnvId, newLocalDoc.DocNum, newLocalDoc.Version), out LocalDocument removedDoc);
                            documentManager.Save();
                            //Download new version from the server.

                        }
                    }

                    //else if the document was renamed
                    else if (renamed)
                    {
                        Logger.Debug($"{newLocalDoc.Location} on local machine is newer than server version, and it was renamed");

                        LocalDocList.Documents.TryRemove(documentManager.CreateDocumentKey(
                            newLocalDoc.EnvId, newLocalDoc.DocNum, newLocalDoc.Version), out LocalDocument removedDoc);
                        documentManager.Save();
                    }
                    else
                    {
                        //else part of Downloaded the document version newer than version on the server, exists locally, but was not updated locally.
                        if (newLocalDoc.Info.Attributes.Modified == docInList.Info.Attributes.Modified)
                        {
                            Logger.Debug($"{newLocalDoc.Location} on local machine is newer than server version, but no server changes have been made.");


                            return true;
                        }

                        //Local and server changes were made after download.
                        else
                        {
                            Logger.Debug($"{newLocalDoc.Location} on local machine has been modified on both the local machine and the server");

                            // Both sides changed: the local file is moved aside to its standard
                            // path plus ".old", and false makes the caller download the server
                            // copy. The old entry stays in the list and is replaced by the
                            // download.
                            string oldVersionLocation = LocalDocList.GetFileLocation(docInList) + ".old";

                            File.Move(docInList.Location, oldVersionLocation);

                            return false;
                        }
                    }
                }

                //Weird condition cases or case when user deleted downloaded/echoed file and openes document.
                else
                {
                    // No entry, or no file at the new location: any entry under the new key is
                    // removed, and the caller downloads.
                    LocalDocList.Documents.TryRemove(documentManager.CreateDocumentKey(
                        newLocalDoc.EnvId, newLocalDoc.DocNum, newLocalDoc.Version), out LocalDocument removedDoc);
                    documentManager.Save();
                }

                return false;
            }
            catch (Exception e)
            {
                // Any failure here, including the file moves above, is logged and rethrown, so the
                // download fails instead of overwriting a file.
                Logger.Error(e, "Failed to determine Echo state.");

                throw e;
            }
        }

        private async Task<DocumentModel> GetDocumentInfo(string doc, int num, int ver, bool echo, bool isAttachment)
        {
            DocumentModel docInfo;

            try
            {
                // These four attributes are always asked for, and attachment and echo data are
                // added only when needed.
                List<OptionalAttributes> oaList = new List<OptionalAttributes>
                {
                     OptionalAttributes.StandardAttributes,
                     OptionalAttributes.Versions,
                     OptionalAttributes.Locations,
                     OptionalAttributes.Status,
                };

                if (isAttachment)
                {
                    oaList.Add(OptionalAttributes.Attachments);
                    oaList.Add(OptionalAttributes.DocumentAttachments);
                }

                if (echo)
                {
                    oaList.Add(OptionalAttributes.Echo);
                }

                docInfo = await apiClient.Document.GetDocumentInfo($"{doc}|{num}", oaList, null);

                // Version 0 skips the existence check, as do attachments. A missing version
                // throws, and the exception is logged and rethrown by the catch below.
                if (ver != 0 && !isAttachment && !docInfo.Versions.Versions.Where(v => v.Number == ver).Any())
                {
                    throw new Exception("The version requested doesn't exist.");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Document Download call failed, document: " + doc + ".");
                throw;
            }


            return docInfo;
        }

        /// <summary>
        /// args is dynamic and must carry num and ver, and attachmentId when the document is an
        /// attachment; the key type is chosen from doc.IsAttachment.
        /// </summary>
        private bool DeleteDocumentFromLocalList(LocalDocument doc, string docEnv, dynamic args)
        {  
            LocalDocumentList LocalDocList = documentManager.GetCurrentDocumentList();
            LocalDocument removedDoc = new LocalDocument();

            bool success;

            if (doc.IsAttachment)
            {
                success = LocalDocList.Documents.TryRemove(LocalDocList.CreateAttachmentKey(docEnv, args.num, args.ver, args.attachmentId), out removedDoc);
            }
            else
            {
                string key = LocalDocList.CreateDocumentKey(docEnv, args.num, args.ver);
                success = LocalDocList.Documents.TryRemove(key, out removedDoc);
            }

            // The list is saved even when no entry was removed, and the TryRemove result is
            // returned as is.
            documentManager.Save();
            Logger.Debug(doc.Info.Attributes.Name + " was deleted and removed from Local Document List");
            return success;
        }

        private string GetEmailAttachmentName(string path, string pattern, string documentId, string versionAndSubversion, string versionName)
        {
            string cleanDocumentName = null;
            // Captures the file name before a space followed by three groups of four digits. Being
            // greedy, it uses the last such group, so "Report 1234-5678-9012" gives "Report",
            // while a name without the group is used whole.
            Regex rxGuid = new Regex(@"^(?<fileName>[\s\S]+) (\d{4}-\d{4}-\d{4})", RegexOptions.IgnoreCase);
            var fileName = Path.GetFileNameWithoutExtension(path);
            var match = rxGuid.Match(fileName);
            if (match.Success)
            {
                cleanDocumentName = match.Groups["fileName"].Value;
            }
            else
            {
                cleanDocumentName = fileName;
            }
            if (string.IsNullOrEmpty(pattern))
            {
                // With no pattern, the cleaned name keeps the original file's extension.
                return cleanDocumentName + Path.GetExtension(path);
            }

            return pattern
                .Replace(DOCUMENT_NAME_MACROS, cleanDocumentName)
                .Replace(DOCUMENT_ID_MACROS, documentId)
                .Replace(DOCUMENT_VERSION_NAME_MACROS, $"{versionName}")
                .Replace(DOCUMENT_SUBVERSION_MACROS, versionAndSubversion)
                .Replace(DOCUMENT_VERSION_MACROS, versionAndSubversion.Split('.')[0])
                + Path.GetExtension(path);
        }

        /// <summary>
        /// Called by the DLP manager through the callback set in Open. args carries only num and
        /// ver, and any failure is turned into false instead of being thrown back to the manager.
        /// </summary>
        private bool DeleteDLPDocument(LocalDocument document)
        {

            var args = new { num = document.DocNum, ver = document.Version };

            try
            {
                return DeleteDocument(document, document.EnvId, args);

            }
            catch
            {
                return false;
            }

        }

        private bool DeleteDocument(LocalDocument doc, string docEnv, dynamic args)
        {
            try
            {
                // The read-only flag is cleared first because File.Delete throws
                // UnauthorizedAccessException on read-only files. The list entry is removed only
                // after the file is gone.
                File.SetAttributes(doc.Location, FileAttributes.Normal);
                File.Delete(doc.Location);
                return DeleteDocumentFromLocalList(doc, docEnv, args);
            }
            catch (Exception e)
            {
                // For a file this service uploaded from outside its storage, a permission failure
                // still drops the list entry and reports success. The message box is shown on a
                // worker task so this call does not wait for the user.
                if (e is UnauthorizedAccessException && doc.NewDocumentUploaded)
                {
                    Logger.Error(e, $"{doc.Info.Attributes.Name} was not deleted with IOException exception.");
                    DeleteDocumentFromLocalList(doc, docEnv, args);

                    Task.Run(() =>
                    {
                        ndClickFunctionality.ShowErrorMessage("Your files were uploaded successfully, but ZentaNor does not have permission to remove the original local copy");
                    });

                    return true;


                }

                Logger.Error(e, $"{doc.Info.Attributes.Name} was not deleted.");

                // Any other failure leaves the list entry in place and rethrows to the caller.
                throw;
            }
        }
    }
}
