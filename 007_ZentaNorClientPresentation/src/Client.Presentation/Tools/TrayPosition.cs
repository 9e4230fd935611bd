/*
 * The screen edge where the tray sits, with None as 0 for no edge.
 */
namespace ZentaNor.Client.Presentation.Tools
{
    public enum TrayPosition
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 3,
        Bottom = 4
    }
}
