/*
 * Decides whether a drag-and-drop data object is acceptable.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Controls.DragAndDrop
{
    public interface IDataValidator
    {
        bool IsValid(IDataObject dataObject);
    }
}
