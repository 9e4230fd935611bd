/*
 * Settings of a cabinet: whether filing in workspaces is allowed, whether foldering is forced, and
 * its security and profile templates.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    public class CabinetMetadata
    {
        public CabinetMetadata()
        {
            // Defaults allow workspace filing and do not force folders; both template collections
            // stay null until set.
            AllowFileInWorkspaces = true;
            ForceFoldering = false; 
        }
        public string Id { get; set; }

        public bool AllowFileInWorkspaces { get; set; }

        public bool ForceFoldering { get; set; }

        public ICollection<NdSecurityTemplate> SecurityTemplates { get; set; }

        public ICollection<NdProfileTemplate> ProfileTemplates { get; set; }
    }
}
