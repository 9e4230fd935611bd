/*
 * Gathers what a rename window needs for one sync item. The constructor asks the server for the
 * item's current name, using container info for containers and document info otherwise, and falls
 * back to the local NdName when the call yields no result. It then rebuilds the full local path
 * from that name plus the extension of NdName, so "Report" with a local "Old.docx" becomes
 * "Report.docx". It flags whether the server name is the longer one and, only when long paths are
 * unsupported, computes the largest allowed name length.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  using System.IO;
  using DAL.Models;
  using AbstractEntity;
  using ZentaNor.Rest.Contracts.Models;
  using ZentaNor.Client.Common.Contracts.Infrastructure;

  public class ShowLongNameRenameWindow
  {
    public ShowLongNameRenameWindow(INdSyncClient ndSyncClient, IPathHelper pathHelper, SyncItem syncItem)
    {
      SyncItem = syncItem;

      if (syncItem.IsContainer)
      {
        var newContainer = ndSyncClient.CallRestSafely((client) => client.GetContainerInfo(syncItem.EnvelopeId, true));
        OriginalNameFromServer = newContainer.HasResult ? ((FileNameInfo)newContainer.Result).Name : syncItem.NdName;
      }
      else
      {
        var newDocument = ndSyncClient.CallRestSafely((client) => client.GetDocumentInfo(syncItem.EnvelopeId, true));
        OriginalNameFromServer = newDocument.HasResult ? newDocument.Result.DocInfo.Name : syncItem.NdName;
      }

      MaxLength = null;

      string syncItemFullPath =
        pathHelper.CombinePathAndName(pathHelper.GetFileSystemFullPath(syncItem.LocalPath), OriginalNameFromServer) +
        Path.GetExtension(syncItem.NdName);

      if (pathHelper.CheckIfItemPathIsTooLong(syncItemFullPath, !syncItem.IsContainer))
      {
        // Assigned only here, so it stays false whenever the rebuilt path is not too long.
        OriginalNameFromServerLongerThanLocalName = OriginalNameFromServer.Length > Path.GetFileNameWithoutExtension(syncItem.NdName).Length || syncItem.ItemHasTooLongName;
      }

      if (!pathHelper.AreLongPathsSupported())
      {
        MaxLength = pathHelper.GetLengthOfCharactersAllowedForFileName(syncItemFullPath, !syncItem.IsContainer,
          syncItem.IsShortcut);
      }
    }
    
    public SyncItem SyncItem { get; set; }

    public int? MaxLength { get; set; }

    public string OriginalNameFromServer { get; set; }

    public bool OriginalNameFromServerLongerThanLocalName { get; set; }
  }
}
