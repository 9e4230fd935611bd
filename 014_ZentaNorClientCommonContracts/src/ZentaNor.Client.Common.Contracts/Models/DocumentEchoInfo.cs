using ZentaNor.Client.COM.Models;
using ZentaNor.Client.COM.States;
using ZentaNor.Rest.Contracts.Enums.V2;
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models;

/// <summary>
/// Local copy record for a document version, passed over the data contract; state, backup name and
/// ticks describe the local file.
/// </summary>
[DataContract]
public class DocumentEchoInfo : ICloneable
{
    #region - IDocumentEchoInfo -

    /// <summary>
    /// Method clones <see cref="DocumentEchoInfo"/> and all related child objects
    /// </summary>
    public DocumentEchoInfo Clone()
    {
        // Every property is copied by assignment, so a new property must be added here or clones
        // drop it. IsLockedByIndependentProcess and IsFileDeletedByDLP are copied even though the
        // data contract does not carry them.
        var res = new DocumentEchoInfo
        {
            LocalFileName = LocalFileName,
            Id = Id,
            UserId = UserId,
            Modified = Modified,
            Version = Version,
            VersionLabel = VersionLabel,
            State = State,
            Accessed = Accessed,
            ConflictedStampLocation = ConflictedStampLocation,
            CreatedBy = CreatedBy,
            WriteTicks = WriteTicks,
            BackupWriteTicks = BackupWriteTicks,
            BackupFileName = BackupFileName,
            IsOfficialVersion = IsOfficialVersion,
            IsEcho = IsEcho,
            ContentTag = ContentTag,
            MatchChecksum = MatchChecksum,
            IsLockedByIndependentProcess = IsLockedByIndependentProcess,
            IsFileDeletedByDLP = IsFileDeletedByDLP,
        };
        // Cloned through its own Clone so the copy shares no child with the original; a null child
        // stays null.
        if (NdDocumentEchoInfo != null)
        {
            res.NdDocumentEchoInfo = NdDocumentEchoInfo.Clone();
        }
        return res;
    }

    /// <summary>
    /// The explicit interface form returns the typed Clone as object for ICloneable callers.
    /// </summary>
    object ICloneable.Clone()
    {
        return Clone();
    }

    [DataMember]
    public string LocalFileName { get; set; }

    [DataMember]
    public string Id { get; set; }

    [DataMember]
    public string UserId { get; set; }

    [DataMember]
    public NdDocumentEchoInfo NdDocumentEchoInfo { get; set; }

    [DataMember]
    public DateTime Modified { get; set; }

    /// <summary>
    /// Numeric Document version. 
    /// This property not exist in WPF Common (in Echoing Service in respect).
    /// </summary>
    [DataMember]
    public int Version { get; set; }

    /// <summary>
    /// Alphanumeric version value for display and lookup.
    /// </summary>
    [DataMember]
    public string VersionLabel { get; set; }

    /// <summary>
    /// <see cref="EchoingFileState"/> value.
    /// </summary>
    [DataMember]
    public EchoingFileState State { get; set; }

    [DataMember]
    public DateTime Accessed { get; set; }

    [DataMember]
    public StampLocation ConflictedStampLocation { get; set; }

    [DataMember]
    public string CreatedBy { get; set; }

    [DataMember]
    public long WriteTicks { get; set; }

    [DataMember]
    public long BackupWriteTicks { get; set; }

    /// <summary>
    /// Full path file name with cabinet and version number 
    /// for EchoingWorkspace document.
    /// </summary>
    [DataMember]
    public string BackupFileName { get; set; }

    /// <summary>
    ///    obtained from attributeName = "defaultSpeedneFlag"
    /// default field value is true
    /// </summary>
    [DataMember]
    public bool? IsOfficialVersion { get; set; }

    /// <summary>
    /// obtained from NdProfileAttributes which have AttributeName=IsEcho
    /// and contains abilities if selected version was created by workflow (scanning, fax\email etc.)
    /// </summary>
    [DataMember]
    public bool? IsEcho { get; set; }

    [DataMember]
    public string ContentTag { get; set; }

    [DataMember]
    public string MatchChecksum { get; set; }

    /// <summary>
    /// Used to find the state of a document in local storage.
    /// When true, we will allow overwriting an item by a newly downloaded item or prevent a delete operation.
    /// </summary>
    public bool IsLockedByIndependentProcess { get; set; }

    /// <summary>
    /// This flag means that document was removed by the DLP
    /// </summary>
    public bool IsFileDeletedByDLP { get; set; }

    #endregion

    /// <summary>
    /// Log summary; ProfAttrCount prints 0 when NdDocumentEchoInfo is null because of the ?? 0
    /// fallback.
    /// </summary>
    public override string ToString()
    {
        return $"LocalFileName:'{LocalFileName}' Ver:{Version} Id:{(NdDocumentEchoInfo?.Identifier).ToStringOrNull()}[{Id.ToStringOrNull()}] UserId:'{UserId.ToStringOrNull()}' " +
               $"Cab:{(NdDocumentEchoInfo?.Cabinet).ToStringOrNull()} LastMod:{Modified} CreatedBy:{CreatedBy.ToStringOrNull()} " +
               $"ProfAttrCount:{NdDocumentEchoInfo?.ProfileAttributes.NullCheck(a => a.Count, -1) ?? 0} ConflStampLoc:{ConflictedStampLocation}  " +
               $"IsEcho:{IsEcho.ToStringOrNull()} IsLockedByIndependentProcess:{IsLockedByIndependentProcess}";
    }
}
