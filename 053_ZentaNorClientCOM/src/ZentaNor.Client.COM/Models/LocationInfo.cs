/*
 * Holds one storage location for COM clients: the cabinet and container identifiers, the container
 * path and the profile attributes for that place. All four values are plain settable properties
 * filled after construction. COM callers see them only through ILocationInfo, because
 * ClassInterfaceType.None with a default interface generates no class interface.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ILocationInfo))]
    [global::System.Runtime.InteropServices.Guid("11760663-ACF6-4A4B-950B-CF59E1C2B825")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.LocationInfo")]
    public class LocationInfo : global::ZentaNor.Client.COM.Interfaces.ILocationInfo
    {
        public LocationInfo()
        {
        }

        public global::ZentaNor.Client.COM.Interfaces.IProfileAttributesCollection ProfileAttributes { get; set; }

        public string ContainerPath { get; set; }

        public string CabinetId { get; set; }

        public string ContainerId { get; set; }

        public override string ToString()
        {
            // A null ProfileAttributes makes the lifted comparison false, so HasProfileAttr prints
            // False both when no collection is set and when it is empty.
            return string.Format("CabinetId : {0}, ContainerId: {1}, ContainerPath: {2}, HasProfileAttr: {3}", CabinetId, ContainerId, ContainerPath, (ProfileAttributes?.Count > 0));
        }
    }

}
