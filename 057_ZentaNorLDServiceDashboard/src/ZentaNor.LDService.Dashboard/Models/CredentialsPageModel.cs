/*
 * Prepares the credentials page. It keeps the credentials and hosts, and counts cabinets and
 * distinct repositories per credential id from the cabinet list. It also lists the hosts no
 * credential is bound to yet, sorted by the UI host order. Views read the counts through
 * GetValueOrDefault and look up host details with GetHost.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.LDService.Dashboard.Comparers;
using ZentaNor.LDService.Dashboard.DataTables;
using ZentaNor.LDService.Dashboard.Properties;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class CredentialsPageModel : BasePageModel
    {
        public CredentialsPageModel(IList<CredentialsModel> credentials,
            IList<HostModel> hosts,
            IList<CabinetModel> cabinets)
            : base(cabinets)
        {
            Credentials = credentials;
            Hosts = hosts;

            CabinetsCountForCredential = GetCabinetsCountForCredential(cabinets);
            RepositoriesCountForCredential = GetRepositoriesCountForCredential(cabinets);

            // Must come after the Credentials and Hosts assignments, because GetAvailableHosts
            // reads both.
            AvailableHosts = GetAvailableHosts();
        }

        public int GetValueOrDefault(Dictionary<int, int> dictionary, int key)
        {
            // A credential with no cabinets has no key in the dictionary, so it gets 0 instead of
            // a KeyNotFoundException.
            if (!dictionary.ContainsKey(key)) return 0;
            return dictionary[key];
        }

        public HostModel GetHost(int hostId)
        {
            // Returns null when no host has the id.
            return Hosts.FirstOrDefault(h => h.Id == hostId);
        }

        private Dictionary<int, int> GetCabinetsCountForCredential(IList<CabinetModel> cabinets)
        {
            return cabinets
                .GroupBy(r => r.CredentialsId)
                .ToDictionary(group => group.Key, group => group.Count());
        }

        private Dictionary<int, int> GetRepositoriesCountForCredential(IList<CabinetModel> cabinets)
        {
            return cabinets
                .GroupBy(r => r.CredentialsId)
                .ToDictionary(group => group.Key, group => group.Select(g => g.RepositoryId).Distinct().Count());
        }
        
        public IList<CredentialsModel> Credentials { get; }
        public IList<HostModel> Hosts { get; }
        public IList<HostModel> AvailableHosts { get; }

        public Dictionary<int, int> RepositoriesCountForCredential { get; }
        public Dictionary<int, int> CabinetsCountForCredential { get; }

        public static string HostsAlreadyInUseTitle = Resources.AllHostsAlreadyInUse;

        /// <summary>
        /// Returns true for every versioning value except 2.
        /// </summary>
        public static bool IsOfficialOnly(int versioning)
        {
            return versioning != 2;
        }

        private List<HostModel> GetAvailableHosts()
        {
            // A host is listed only when no credential, removed or not, has its id. The list is
            // then ordered with HostModelUiOrderingComparer.
            return Hosts
                .Where(h => Credentials.All(c => c.HostId != h.Id))
                .OrderBy(h => h, new HostModelUiOrderingComparer())
                .ToList();
        }
    }
}
