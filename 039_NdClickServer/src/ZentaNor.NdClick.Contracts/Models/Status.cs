/*
 * Settings reported as one object: the RenviDex flag and its extensions, whether echoing is
 * allowed, the echo retention and folder location, and whether MAPI is used.
 */
using System.Collections.Generic;

namespace ZentaNor.NdClick.Contracts.Models
{
    public class Status
    {
        public bool RenviDex { get; set; }

        public List<string> RenviDexExtensions { get; set; }

        public bool IsEchoingAllowed { get; set; }

        public int EchoRetention { get; set; }

        public string EchoFolderLocation { get; set; }

        public bool UseMapi { get; set; }
    }
}
