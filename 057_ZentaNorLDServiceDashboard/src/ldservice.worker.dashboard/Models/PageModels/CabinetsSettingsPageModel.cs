/*
 * Settings page data; a non-blank ActiveCabinetId selects the open tab, otherwise the first
 * cabinet's tab.
 */
using System.Collections.Generic;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class CabinetsSettingsPageModel : BasePageModel
  {
    public CabinetsSettingsPageModel(IList<CabinetModel> cabinets, string activeCabinetId)
      : base(cabinets)
    {
      ActiveCabinetId = activeCabinetId;
    }

    public string ActiveCabinetId { get; }
  }
}
