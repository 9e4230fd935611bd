/*
 * Remembers a versions pane's splitter position and whether the pane is open.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
  public class VersionsPaneVisualParameters
  {
    public double SplitterPosition { get; set; }

    public bool IsOpened { get; set; }
  }
}
