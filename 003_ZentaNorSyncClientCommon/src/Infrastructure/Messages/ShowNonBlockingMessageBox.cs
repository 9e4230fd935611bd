/*
 * Holds the text, caption, button set and icon for a WPF message box; they are taken in the
 * constructor and stay settable, and the class shows nothing itself.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  using System.Windows;

  public class ShowNonBlockingMessageBox
  {
    public ShowNonBlockingMessageBox(string messageBoxText, string messageBoxCaption, MessageBoxButton messageBoxButton,
      MessageBoxImage messageBoxIcon)
    {
      MessageBoxText = messageBoxText;
      Caption = messageBoxCaption;
      Button = messageBoxButton;
      Icon = messageBoxIcon;
    }

    public string MessageBoxText { get; set; }

    public string Caption { get; set; }

    public MessageBoxButton Button { get; set; }

    public MessageBoxImage Icon { get; set; }
  }
}
