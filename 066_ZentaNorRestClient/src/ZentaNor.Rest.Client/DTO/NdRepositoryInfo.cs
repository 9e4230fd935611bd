/*
 * Holds repository details returned by the service: id, name, app access, logo location, a connect
 * mode as text and a nullable flag. NDSyncMode turns that text into the contract enum each time it
 * is read and is not serialized.
 */
using System;
using System.Runtime.Serialization;
using ZentaNor.Rest.Client.Enums;
using NDSyncMode = ZentaNor.Rest.Contracts.Enums.V1.NDSyncMode;
using ZentaNor.Rest.Client.Extensions;

namespace ZentaNor.Rest.Client.DTO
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

        [DataMember(Name = "ndConnect")]
        public string NdConnect { get; set; }

        [DataMember(Name = "valsaLia")]
        public bool? ValsaLia { get; set; }

        [IgnoreDataMember]
        public NDSyncMode NDSyncMode
        {
            get
            {
                // Matching is exact and case-sensitive: "One way" gives OneWay, "Two way" gives
                // TwoWay and "None" gives None. Other text, such as "one way", and a null
                // NdConnect fall to the default branch.
                switch (NdConnect)
                {
                    case "One way":
                        return NDSyncMode.OneWay;
                    case "Two way":
                        return NDSyncMode.TwoWay;
                    case "None":
                        return NDSyncMode.None;
                    default:
                        // Throws at read time, so any access to NDSyncMode fails until NdConnect
                        // holds one of the three strings.
                        throw new InvalidOperationException("DropSync has unknown value");
                }
            }
        }
    }
}
