/*
 * Tells whether a host counts as production by looking its name up in a fixed list of host names.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class HostInfoChecker : IHostInfoChecker
    {
        private static readonly string[] productionHostsNames = new[] 
        { 
            "vault.dms.example",
            "eu.dms.example",
            "au.dms.example",
            "de.dms.example",
            "gov.dms.example",
            "can.dms.example"
        };


        public bool IsProductionHost(HostInfo hostInfo)
        {
            // The whole name must match exactly and case-sensitively, so subdomains or different
            // casing do not count.
            return productionHostsNames.Contains(hostInfo.Name);
        }
    }
}
