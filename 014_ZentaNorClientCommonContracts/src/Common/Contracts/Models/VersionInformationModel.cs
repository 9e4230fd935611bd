/*
 * Serializable description of one document version. It records who created and modified it and
 * when, its number, name, label and extension, and its official, latest, locked and revoked state.
 * It also records what the version was created from and its WOPI source.
 */
using ZentaNor.Rest.Contracts.Models.V2 ;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
  [DataContract]
  public class VersionInformationModel
  {
    [DataMember]
    public DateTime Created { get; set; }

    [DataMember]
    public string CreatedBy { get; set; }

    [DataMember]
    public string Description { get; set; }

    [DataMember]
    public string Extension { get; set; }

    [DataMember]
    public bool IsLocked { get; set; }

    [DataMember]
    public DateTime Modified { get; set; }

    [DataMember]
    public string ModifiedBy { get; set; }

    [DataMember]
    public int Number { get; set; }

    [DataMember]
    public string VersionName { get; set; }

    [DataMember]
    public string VersionLabel { get; set; }

    [DataMember]
    public bool IsOfficial { get; set; }

    [DataMember]
    public bool IsRevoked { get; set; }

    [DataMember]
    public string FlexStoreId { get; set; }

    [DataMember]
    public bool IsLatest { get; set; }

    [DataMember]
    public int CreatedFrom { get; set; }

    [DataMember]
    public string CreatedFromName { get; set; }

    [DataMember]
    public string CreatedFromLabel { get; set; }

    [DataMember]
    public string WopiSrc { get; set; }

    /// <summary>
    /// These four properties have no DataMember attribute, so DataContractSerializer leaves them
    /// out of the contract; they exist only on the in-memory object.
    /// </summary>
    public bool IsMipEnabled { get; set; }

    public string DlpClassification { get; set; }

    public List<string> DlpPolicies { get; set; }

    public string MipPolicyName { get; set; }
  }
}
