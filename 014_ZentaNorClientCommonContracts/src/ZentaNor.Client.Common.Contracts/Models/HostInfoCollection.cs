/*
 * A named Collection<HostInfo> that adds no members of its own.
 */
using System.Collections.ObjectModel;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class HostInfoCollection : Collection<HostInfo>
    {


    }
}
