/*
 * Result of finding save locations for an email: a state plus the list of locations. Both are set
 * only by the constructor or by deserialization, and both are serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class ObtainEmailLocationsResult
    {
        public ObtainEmailLocationsResult(ObtainEmailLocationsState obtainState,
            List<LocationModel> locations)
        {
            this.ObtainState = obtainState;
            this.Locations = locations;
        }

        [DataMember]
        public ObtainEmailLocationsState ObtainState { get; private set; }

        [DataMember]
        public List<LocationModel> Locations { get; private set; }
    }
}
