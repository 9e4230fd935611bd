/*
 * Immutable result of obtaining email locations. The constructor stores the obtain state, the
 * location list and the optional outgoing flag, and the private setters stop callers from changing
 * them afterwards.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class ObtainEmailLocationsResult
    {
        public ObtainEmailLocationsResult(ObtainEmailLocationsState obtainState, List<LocationModel> locations, bool? treatAsOutgoing)
        {
            ObtainState = obtainState;
            // The list is stored as given, not copied, so later changes the caller makes to it
            // show here too.
            Locations = locations;
            TreatAsOutgoing = treatAsOutgoing;
        }

        [DataMember]
        public ObtainEmailLocationsState ObtainState { get; private set; }

        [DataMember]
        public List<LocationModel> Locations { get; private set; }

        [DataMember]
        public bool? TreatAsOutgoing { get; private set; }
    }
}
