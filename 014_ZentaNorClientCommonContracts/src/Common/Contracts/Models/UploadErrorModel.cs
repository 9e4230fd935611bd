/*
 * Groups the document errors from an upload with the location model they relate to, as a
 * serializable contract.
 */
using ZentaNor.Client.Common.Contracts.Models ;

namespace ZentaNor.Client.Common.Contracts.Models
{
  using System.Collections.Generic ;
  using System.Runtime.Serialization ;

  [DataContract]
  public class UploadErrorModel
  {
    [DataMember]
    public LocationModel LocationModel { get; set; }

    [DataMember]
    public List<DocumentError> DocumentErrors { get; set; }
  }
}
