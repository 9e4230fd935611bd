/*
 * Serializable holder for a single process name.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [Serializable]
    public class ProcessInfo
    {
        public string Name { get; set; }
    }
}
