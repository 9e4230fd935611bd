/*
 * Extends the credentials service contract with add, remove and change operations. Each takes an
 * extra userName that must not be null or whitespace, and each returns a CredentialsModel.
 */
namespace ZentaNor.LDService.Dashboard.Services.Adapters
{
    #region Usings

    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Dashboard.Models;

    #endregion

    public interface ICredentialsServiceAdapter : ICredentialsService
    {
        /// <summary>
        /// Only name is marked CanBeNull, so callers may leave it out, while code and userName must
        /// be non-blank.
        /// </summary>
        CredentialsModel AddCredentials([CanBeNull] string name, [NotNullOrWhiteSpace] int hostId,
            [NotNullOrWhiteSpace] string code, [NotNullOrWhiteSpace] string userName);

        CredentialsModel RemoveCredentials(int credentialsId, bool deleteContent,
            [NotNullOrWhiteSpace] string userName);

        CredentialsModel ChangeCredentials(int id, [NotNullOrWhiteSpace] string code,
            [NotNullOrWhiteSpace] string userName);
    }
}
