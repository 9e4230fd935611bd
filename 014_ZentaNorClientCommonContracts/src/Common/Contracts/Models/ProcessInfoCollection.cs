/*
 * Typed collection of ProcessInfo items that adds no members to Collection<T>.
 */
using System.Collections.ObjectModel;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class ProcessInfoCollection : Collection<ProcessInfo>
    {
    }
}
