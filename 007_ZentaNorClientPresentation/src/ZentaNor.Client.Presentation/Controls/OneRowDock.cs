/*
 * Which side, left or right, an item docks to within one row.
 */
namespace ZentaNor.Client.Presentation.Controls
{
    public enum OneRowDock
    {
        Left,
        Right
    }
}
