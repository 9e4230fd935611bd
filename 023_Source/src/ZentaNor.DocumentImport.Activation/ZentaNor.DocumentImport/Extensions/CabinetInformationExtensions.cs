namespace ZentaNor.DocumentImport.Extensions
{
    using ZentaNor.Rest.Contracts.Enums.V2;
    using ZentaNor.Rest.Contracts.Models.V2;

    /// <summary>
    /// Contains extension methods for <see cref="CabinetInformation"/> class.
    /// </summary>
    internal static class CabinetInformationExtensions
    {
        /// <summary>
        /// Whether user is full admin of the cabinet.
        /// </summary>
        /// <param name="cabinetInfo">Information about cabinet.</param>
        public static bool IsUesrFullCabinetAdmin(this CabinetInformation cabinetInfo)
        {
            // HasFlag is true when every bit of FullAdmin is set in AdminType, so FullAdmin
            // combined with other admin flags still counts as a full admin.
            return cabinetInfo.AdminType.HasFlag(CabinetAdminType.FullAdmin);
        }

        /// <summary>
        /// Whether purge restricted to cabinet admins only.
        /// </summary>
        /// <param name="cabinetInfo">Information about cabinet.</param>
        public static bool PurgeRestrictedToCabinetAdmins(this CabinetInformation cabinetInfo)
        {
            // Only the DeleteAdminOnly bits are tested; other option flags on the cabinet do not
            // affect the result.
            return cabinetInfo.Options.HasFlag(CabinetOptions.DeleteAdminOnly);
        }
    }
}
