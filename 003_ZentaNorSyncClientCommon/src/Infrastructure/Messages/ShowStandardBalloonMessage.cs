/*
 * Settable title, text and Windows Forms tooltip icon for a balloon notification.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  using System.Windows.Forms;

  public class ShowStandardBalloonMessage
  {
    public string Title { get; set; }

    public string Text { get; set; }

    public ToolTipIcon BalloonIcon { get; set; }
  }
}
