/*
 * Pairs a submitted option value with the text shown for it.
 */
namespace ZentaNor.LDService.Dashboard.Helpers
{
  public class DropDownListItem
  {
    public string Value { get; set; }

    public string DisplayName { get; set; }
  }
}
