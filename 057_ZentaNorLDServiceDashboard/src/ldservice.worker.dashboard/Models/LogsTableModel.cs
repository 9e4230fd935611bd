/*
 * Builds the log table's level filter, each level name becoming a dropdown item with that name as
 * value and text, and keeps an optional cabinet id.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.LDService.Dashboard.Helpers;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class LogsTableModel
  {
    public LogsTableModel(List<string> levelsList, string cabinetId = null)
    {
      LogLevels = levelsList.Select(logLevel => new DropDownListItem
      {
        DisplayName = logLevel,
        Value = logLevel
      }).ToList();

      CabinetId = cabinetId;
    }

    public List<DropDownListItem> LogLevels { get; }

    public string CabinetId { get; }
  }
}
