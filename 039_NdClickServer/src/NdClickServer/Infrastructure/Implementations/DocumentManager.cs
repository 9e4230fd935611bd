/*
 * Keeps one local document list per host and user in a concurrent dictionary, loaded from and
 * saved to a JSON file in the file storage folder. The constructor loads the file. Each accessor
 * resolves the current list from the host settings' host and user, creating a new list the first
 * time a pair is seen. Save writes the whole dictionary under a lock, so changes made through the
 * returned lists reach disk only when Save is called.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Models;
using LocalDocumentList = ZentaNor.NdClick.Contracts.Models.LocalDocumentList;
using Newtonsoft.Json;

namespace ZentaNor.NdClickServer.Infrastructure.Implementations
{
    public class DocumentManager : IDocumentManager
    {
        /// <summary>
        /// Loading and saving both combine this name with GetFileStorageLocation.
        /// </summary>
        private const string LocalDocumentsStoreJsonFileName = "ndclicklocaldocumentlist.json";
        private readonly INdClickFunctionality ndClickFunctionality;
        private readonly IHostSettings hostSettings;
        private readonly INdClickLogger ndClickLogger;

        /// <summary>
        /// Maps "host|user" keys to lists; every InitLocalDocumentList call replaces the whole
        /// dictionary.
        /// </summary>
        private ConcurrentDictionary<string, LocalDocumentList> localDocumentsList;

        /// <summary>
        /// Only Save takes this lock, so two saves never write the file at the same time; reads and
        /// map updates do not wait for it.
        /// </summary>
        private readonly object updateLocker = new object();

        public DocumentManager(INdClickFunctionality ndClickFunctionality, IHostSettings hostSettings, INdClickLogger ndClickLogger)
        {
            this.hostSettings = hostSettings;
            this.ndClickFunctionality = ndClickFunctionality;
            this.ndClickLogger = ndClickLogger;
            InitLocalDocumentList();
        }

        public string Host { get; private set; }
        public string User { get; private set; }

        /// <summary>
        /// With no stored file the dictionary starts empty. Read and parse errors are not caught
        /// here, so they reach the caller, including the constructor.
        /// </summary>
        public void InitLocalDocumentList()
        {
            var storeJsonFilePath =
                Path.Combine(ndClickFunctionality.GetFileStorageLocation(), LocalDocumentsStoreJsonFileName);
            if (File.Exists(storeJsonFilePath))
            {
                var jsonContent = File.ReadAllText(storeJsonFilePath, Encoding.UTF8);
                localDocumentsList = JsonConvert.DeserializeObject<ConcurrentDictionary<string, LocalDocumentList>>(jsonContent);

                // Set file storage location property for the not-serialized data 
                foreach (var list in localDocumentsList)
                {
                    list.Value.SetFileStorageLocation(ndClickFunctionality.GetFileStorageLocation());
                }

            }
            else
            {
                localDocumentsList = new ConcurrentDictionary<string, LocalDocumentList>();
            }
        }


        /// <summary>
        /// Reads host and user at each call, so a change in the settings switches which list is
        /// returned.
        /// </summary>
        public LocalDocumentList GetCurrentDocumentList()
        {
            return GetLocalDocumentList(hostSettings.GetHost(), hostSettings.GetUser());
        }

        public ConcurrentDictionary<string, LocalDocument> GetDocumentsFromCurrentDocumentList()
        {
            return GetLocalDocumentList(hostSettings.GetHost(), hostSettings.GetUser()).Documents;
        }

        public LocalDocument GetDocumentFromCurrentDocumentList(string doc, int docNum, int verNum, string attachmentId = null)
        {
            return GetLocalDocumentList(hostSettings.GetHost(), hostSettings.GetUser()).GetDocument(doc, docNum, verNum, attachmentId);
        }

        public string CreateDocumentKey(string doc, int docNum, int verNum)
        {
            return GetLocalDocumentList(hostSettings.GetHost(), hostSettings.GetUser()).CreateDocumentKey(doc, docNum, verNum);
        }

        public string CreateAttachmentKey(string doc, int docNum, int verNum, string attachmentId)
        {
            return GetLocalDocumentList(hostSettings.GetHost(), hostSettings.GetUser()).CreateAttachmentKey(doc, docNum, verNum, attachmentId);
        }

        /// <summary>
        /// Returns the field itself, so callers' changes are exactly what Save writes.
        /// </summary>
        public ConcurrentDictionary<string, LocalDocumentList> GetAllLists()
        {
            return localDocumentsList;
        }

        public void Save()
        {
            string storeJsonFilePath = Path.Combine(ndClickFunctionality.GetFileStorageLocation(), LocalDocumentsStoreJsonFileName);
            lock (updateLocker)
            {
                try
                {
                    // A failed write is logged and not rethrown, so callers cannot tell that the
                    // save failed.
                    File.WriteAllText(storeJsonFilePath, JsonConvert.SerializeObject(localDocumentsList), Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    ndClickLogger.Error(ex, "Failed to save local document list");
                }
            }
        }

        /// <summary>
        /// Replaces any list already stored for the pair, with no merging.
        /// </summary>
        public void UpdateLocalDocumentList(string host, string user, LocalDocumentList ldl)
        {
            string key = CreateLocalDocumentListKey(host, user);
            localDocumentsList[key] = ldl;
        }

        private string CreateLocalDocumentListKey(string host, string user)
        {
            // Host "h" and user "u" give the key "h|u".
            return host + "|" + user;
        }

        private LocalDocumentList GetLocalDocumentList(string host, string user)
        {

            string key = CreateLocalDocumentListKey(host, user);
            // On first use for a pair a new list is created and stored, so a plain lookup also
            // adds an entry that the next Save persists.
            if (!localDocumentsList.ContainsKey(key))
            {
                localDocumentsList[key] = new LocalDocumentList(host, user, ndClickFunctionality.GetFileStorageLocation());
            }
            return localDocumentsList[key];
        }
    }
}
