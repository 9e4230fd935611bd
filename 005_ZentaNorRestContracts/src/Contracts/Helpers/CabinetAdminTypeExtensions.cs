using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Helpers
{
    public static class CabinetAdminTypeExtensions
    {
        /// <summary>
        /// Checks if user is user cabinet admin
        /// </summary>
        /// <param name="cabinetAdminType"></param>
        /// <returns>True of user is user cabinet admin, otherwise False.</returns>
        public static bool IsUserCabinetAdmin(this CabinetAdminType cabinetAdminType)
        {
            // HasFlag is true whenever all FullAdmin bits are set, so a value that combines
            // FullAdmin with other flags also counts as admin.
            return cabinetAdminType.HasFlag(CabinetAdminType.FullAdmin);
        }
    }
}
