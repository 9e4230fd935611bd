/*
 * The screen edges where the tray can sit, plus None.
 */
namespace ZentaNor.SyncClient.Infrastructure
{
    public enum TrayPosition
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }
}
