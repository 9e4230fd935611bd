/*
 * Serializable result of obtaining a document: the local file name, any warning, an attachment
 * path, an optional echoing file state and the version label.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.COM.States;

namespace ZentaNor.Client.Common.Contracts.Models.ObtainDocument
{
  [DataContract]
  public class BaseObtainDocumentResult
  {
    [DataMember]
    public string LocalFileName { get; set; }

    [DataMember]
    public ObtainDocumentWarning Warning { get; set; }

    [DataMember]
    public string AttachmentFilePath { get; set; }

    [DataMember]
    public EchoingFileState? EchoingFileState { get; set; }

    [DataMember]
    public string VersionLabel { get; set; }
  }
}
