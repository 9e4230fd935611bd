/*
 * Extracts dropped file paths as a string array, or returns null when the data carries no
 * file-drop format.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Controls.DragAndDrop
{
  public class FilesDataProvider: IDataProvider
  {
    public object GetData(IDataObject dataObject)
    {
      if (dataObject.GetDataPresent(DataFormats.FileDrop))
        return (string[]) dataObject.GetData(DataFormats.FileDrop);
      return null;
    }
  }
}
