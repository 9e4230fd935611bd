/*
 * Describes one request to obtain a document: which document, version and attachment, the mode,
 * and options for printing, recents and naming. Members marked IgnoreDataMember hold runtime-only
 * state, such as callbacks and the Office application, and are left out when serialized. Because
 * the class has no DataContract attribute, every other public read/write property is serialized.
 * AreEqual compares identity fields only.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;

namespace ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument
{
    public class ObtainDocumentWorkerRequest
    {
        public string Id { get; set; }

        public int? Version { get; set; }

        public string Extension { get; set; }

        public ObtainDocumentMode Mode { get; set; }

        public ObtainProcessInitializedPlace ObtainProcessInitializedPlace { get; set; }

        public OpenAsNewVersionInfo OpenAsNewVersionInfo { get; set; }

        public bool IsPrintRequest { get; set; }

        public string ApplicationFileName { get; set; }

        public bool? AddToRecent { get; set; }

        public int PrintCopiesCount { get; set; }

        public StorageItemAttacmentInfo AttachmentInfo { get; set; }

        [IgnoreDataMember]
        public ObtainDocumentApiCallBacksData ApiCallBacksData { get; set; }

        /// <summary>
        /// Defaults to true, so API requests show the warning unless a caller sets this to false.
        /// </summary>
        [IgnoreDataMember]
        public bool ShowAlreadyOpenedWarningForApiRequests { get; set; } = true;

        /// <summary>
        /// Actions for callers to run once obtaining the document finishes.
        /// </summary>
        [IgnoreDataMember]
        public List<Action> ObtainDocumentFinishedCallBacks { get; set; }

        [IgnoreDataMember]
        public string DocumentName { get; set; }

        [IgnoreDataMember]
        public bool AddVersionNumberToFileName { get; set; }

        [IgnoreDataMember]
        public bool CreateVersionForAttachment { get; set; }

        [IgnoreDataMember]
        public string AttachmentFolder { get; set; }

        /// <summary>
        /// Derived, not stored. Attaching ApiCallBacksData is what marks a request as coming from
        /// the API.
        /// </summary>
        [IgnoreDataMember]
        public bool IsApiRequest => ApiCallBacksData != null;

        public bool SuppressAlreadyOpenedWarning { get; set; }

        public bool IsOfflineRequest { get; set; }

        public bool IsObtainingFormIndependentProcess { get; set; }

        [IgnoreDataMember]
        public MsOfficeApplicationInfo MsOfficeApplicationInfo { get; set; }

        public bool ClearRecordsInActivityCenterIfDocumentOrVersionIsDeleted { get; set; }

        public string VersionLabel { get; set; }

        /// <summary>
        /// Matches on Id, Version and attachment Id, ignoring mode, print and all other options.
        /// For example, two requests with Id "A", Version null and no attachment are equal, because
        /// null equals null for the nullable version and the missing attachment Id. A null other
        /// gives false.
        /// </summary>
        public bool AreEqual(ObtainDocumentWorkerRequest other)
        {
            return other != null && Id == other.Id && Version == other.Version && AttachmentInfo?.AttachmentId == other.AttachmentInfo?.AttachmentId;
        }
    }
}
