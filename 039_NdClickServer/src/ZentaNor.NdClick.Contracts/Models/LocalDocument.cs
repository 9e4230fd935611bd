using System;
using System.Linq;
using Newtonsoft.Json;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.NdClick.Contracts.Models
{
    /// <summary>
    /// A document or attachment that ndClick keeps in the echo folder: its server information and where it lies.
    /// </summary>
    public class LocalDocument
    {
        public string EnvId { get; set; }

        public int DocNum { get; set; }

        public int Version { get; set; }

        public DocumentModel Info { get; set; }

        public string Location { get; set; }

        public bool ReadOnly { get; set; }

        public bool Echoed { get; set; }

        public bool IsAttachment { get; set; }

        public bool DLPProhibited { get; set; }

        public bool NewDocumentUploaded { get; set; }

        public DateTime Opened { get; set; }

        [JsonIgnore]
        public string CabinetId => Info?.Locations?.Repositories?.FirstOrDefault()?.Guid;
    }
}
