/*
 * Extracts a payload object from a drag-and-drop data object.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Controls.DragAndDrop
{
    public interface IDataProvider
    {
        object GetData(IDataObject dataObject);
    }
}
