/*
 * Accepts data only when its formats include the file-drop format.
 */
using System.Linq;
using System.Windows;

namespace ZentaNor.Client.Presentation.Controls.DragAndDrop
{
  public class FilesDataValidator: IDataValidator
  {
    public bool IsValid(IDataObject dataObject) => dataObject.GetFormats().Contains(DataFormats.FileDrop);
  }
}
