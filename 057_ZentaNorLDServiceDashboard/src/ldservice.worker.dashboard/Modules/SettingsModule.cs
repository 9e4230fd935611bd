using Nancy;

namespace ZentaNor.LDService.Dashboard.Modules
{
  public partial class SettingsModule : NancyModule
  {
  }
}
