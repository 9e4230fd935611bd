/*
 * Describes a repository as the server reports it, including name, logo and connectivity setting.
 * It also turns the connectivity text into an NDSyncMode value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdRepositoryInfo
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "iosAppAccess")]
        public string IOSAppAccess { get; set; }

        [DataMember(Name = "logoUri")]
        public string LogoUri { get; set; }

        /// <summary>
        /// Connectivity configuration. Valid values are "None", "One way" and "Two way". 
        /// </summary>
        [DataMember(Name = "ndConnect")]
        public string NdConnect { get; set; }

        [DataMember(Name = "valsaLia")]
        public bool? ValsaLia { get; set; }

        /// <summary>
        /// Not serialized; it is computed from NdConnect on every read. The match is exact and
        /// case-sensitive, so "one way", a null value, or any other text throws
        /// InvalidOperationException instead of returning a default.
        /// </summary>
        [IgnoreDataMember]
        public Enums.V1.NDSyncMode NDSyncMode
        {
            get
            {
                switch (this.NdConnect)
                {
                    case "One way":
                        return ZentaNor.Rest.Contracts.Enums.V1.NDSyncMode.OneWay;
                    case "Two way":
                        return ZentaNor.Rest.Contracts.Enums.V1.NDSyncMode.TwoWay;
                    case "None":
                        return ZentaNor.Rest.Contracts.Enums.V1.NDSyncMode.None;
                    default:
                        throw new InvalidOperationException("DropSync has unknown value");
                }
            }
        }
    }
}
