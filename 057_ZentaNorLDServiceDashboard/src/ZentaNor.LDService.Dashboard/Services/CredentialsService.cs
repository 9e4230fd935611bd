/*
 * The contract for managing credentials: listing hosts and credentials, adding or changing one
 * with a code, removing one with or without deleting its content, and listing the cabinets tied to
 * a credential.
 */
using System.Collections.Generic;
using ZentaNor.LDService.Dashboard.Models;

namespace ZentaNor.LDService.Dashboard.Services
{
    public interface ICredentialsService
    {
        IList<HostModel> GetHosts();
        IList<CredentialsModel> GetCredentials();
        CredentialsModel AddCredentials(string name, int hostId, string code);
        CredentialsModel RemoveCredentials(int credentialsId, bool deleteContent);
        CredentialsModel ChangeCredentials(int id, string code);
        IList<string> GetCredentialCabinetIds(int credentialsId);
        IList<CabinetModel> GetNdCredentialCabinets(int credentialId);
    }
}
