/*
 * Report event for one raw search in a sync session. It lists items whose info could not be
 * retrieved, and for each document EnvId it keeps the document's attributes minus Name, CreatedBy
 * and ModifiedBy. The first document per EnvId goes into FilteredByAttributes, and later ones with
 * the same EnvId go into a list under AdditionalData's "FilteredByAttributesExt" entry. The
 * ShouldSerialize methods leave empty collections out when Json.NET serializes the event.
 */
using Newtonsoft.Json.Linq;
using ZentaNor.Rest.Client;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.LDService.SyncService.Infrastructure.Rest;

namespace ZentaNor.LDService.SyncService
{
  [DataContract]
  public class RawSearchSplunkEvent : SplunkEvent
  {
    [DataMember(IsRequired = true)]
    public Guid SyncSessionKey { get; set; }

    [DataMember(IsRequired = false, EmitDefaultValue = false)]
    public List<string> FailedToGetInfo { get; } = new List<string>();

    public bool ShouldSerializeFailedToGetInfo()
    {
      return FailedToGetInfo.Count > 0;
    }

    [DataMember(IsRequired = false, EmitDefaultValue = false)]
    public Dictionary<string, object> FilteredByAttributes { get; } = new Dictionary<string, object>();

    public bool ShouldSerializeFilteredByAttributes()
    {
      return FilteredByAttributes.Count > 0;
    }

    public void AddFilteredByAttributesDocument(NdDocumentModel document)
    {
        var jobject = JObject.FromObject(document.Attributes);
        // Remove some attributes that we don't want to display in the report.
        jobject.Remove("Name");
        jobject.Remove("CreatedBy");
        jobject.Remove("ModifiedBy");
        // Example: three documents with EnvId "A" leave one object under "A" in
        // FilteredByAttributes and a two-item list under "A" in the extension dictionary.
        if (!FilteredByAttributes.ContainsKey(document.EnvId))
        {
            FilteredByAttributes.Add(document.EnvId, jobject);
        }
        else
        {
            if (!this.AdditionalData.ContainsKey("FilteredByAttributesExt"))
            {
                this.AdditionalData.Add("FilteredByAttributesExt", new Dictionary<string, List<object>>());
            }
            // The cast assumes this method created the entry; any other value type under that key
            // throws InvalidCastException.
            var dictionary = (Dictionary<string, List<object>>)this.AdditionalData["FilteredByAttributesExt"];
            if (dictionary.ContainsKey(document.EnvId))
            {
                dictionary[document.EnvId].Add(jobject);
            }
            else
            {
                dictionary.Add(document.EnvId, new List<object>() { jobject });
            }
        }
    }
  }
}
