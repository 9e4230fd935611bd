/*
 * Manages local copies of server documents. It builds local document records, narrows a document
 * model down to one attachment, checks extensions and directory paths, decides whether an edited
 * local file should be uploaded, and opens files in an external process. It keeps no state of its
 * own beyond the injected services. OpenLocalFile updates the record and calls
 * documentManager.Save before it starts the process.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.NdClickServer.Infrastructure.Helpers
{
  public class DocumentFunctions : IDocumentFunctions
  {
      #region dependencies 

      private INdClickFunctionality ndClickFunctionality;
      private IHelperFunctions helperFunctions;
      private IFileManager fileManager;
      private INdClickLogger logger;
      private IDocumentManager documentManager;

      #endregion //dependencies

      #region cstor 

      public DocumentFunctions(INdClickFunctionality ndClickFunctionality, IHelperFunctions helperFunctions, IFileManager fileManager,INdClickLogger logger, IDocumentManager documentManager)
      {
         this.ndClickFunctionality = ndClickFunctionality;
         this.helperFunctions = helperFunctions;
         this.fileManager = fileManager;
         this.documentManager = documentManager;
         this.logger = logger;
      }

      #endregion // cstor

      #region methods

      /// <summary>
      /// A missing file counts as not open. An IOException thrown by the file manager's check
      /// counts as open.
      /// </summary>
      public bool FileIsOpen(string fileName)
      {
            if (!File.Exists(fileName))
            {
                return false;
            }

            try
            {
                return this.fileManager.IsOpen(fileName);
            }
            catch (IOException)
            {
                return true;
            }
      }

      public LocalDocument CreateNewLocalDocument(LocalDocumentList localDocList, string documentId, int version, DocumentModel info, bool isAttachment)
      {
         var localDocument = new LocalDocument
         {
               Version = version,
               Info = info,
               EnvId = documentId,
               ReadOnly = true,
               Echoed = false,
               IsAttachment = isAttachment
         };
         // The location is requested only after every other field is set, so GetFileLocation
         // receives the id, version, info and attachment flag.
         var myLocation = localDocList.GetFileLocation(localDocument);

         localDocument.Location = myLocation;
         return localDocument;
      }

      /// <summary>
      /// Version 0 selects the document's current attachments. Any other value selects the first
      /// version whose Number matches; if none matches, the list stays empty and the method returns
      /// null.
      /// </summary>
      public DocumentModel SetAttachmentInfo(DocumentModel info, string documentId, int documentNum, int version, string attachmentId)
      {
         #region find attachment

         IEnumerable<DocumentAttachment> attachments = new List<DocumentAttachment>();
         if (version == 0)
         {
            attachments = info.DocumentAttachments.Attachments;
         }
         else
         {
            attachments = new List<VersionAttachment>();
            foreach (var ver in info.Versions.Versions)
            {
               if (ver.Number == version)
               {
                  attachments = ver.Attachments;
                  break;
               }
            }
         }
         string originalAttachmentName = null;
         foreach (var attach in attachments)
         {
            if (attach.Id.Equals(attachmentId))
            {
               var newInfo = new DocumentModel();

               originalAttachmentName = attach.Name;
               newInfo.Attributes = new StandardAttributes();
               newInfo.Attributes.Name = attach.Name;
               newInfo.Attributes.Ext = attach.Ext;
               // For documentId "A" and attachmentId "7", EnvId becomes "A/7" and DocId becomes
               // the parent DocId, a space, then "7".
               newInfo.EnvId = documentId + "/" + attachmentId;
               newInfo.DocId = info.DocId + " " + attachmentId;
               newInfo.DocNum = documentNum;
               info = newInfo;
               break;
            }
         }

         #endregion //find attachment

         // Returns null both when no attachment id matches and when the matched attachment's name
         // is blank.
         if (string.IsNullOrWhiteSpace(originalAttachmentName))
         {
            logger.Debug($"Attempted to download attachment with bad id.");
            return null;
         }
         return info;
      }

      public bool ValidFileExtension(string extension, string documentId)
      {
         // The extension is expected without a dot; "exe" is checked as ".exe".
         if (this.helperFunctions.EndsInProhibitedExtension("." + extension))
         {
            this.logger.Debug("Attempted to download " + documentId + " with bad extension " + extension + ".");
            return false;
         }

         return true;
      }

      public string CleanDirectoryPath(string directoryPath)
      {
         // Removes every character listed by Path.GetInvalidPathChars and keeps the rest in order.
         // A null path throws here.
         var builder = new StringBuilder(directoryPath.Length);
         char[] invalids = Path.GetInvalidPathChars();
         foreach (char c in directoryPath)
         {
            if (!invalids.Contains(c))
               builder.Append(c);
         }
         return builder.ToString();
      }


      public bool NeedsUpload(LocalDocument localDocument)
      {
         try
         {
            var localFileModified = File.GetLastWriteTimeUtc(localDocument.Location);
            // Truncates to whole seconds: a write time of 10:15:30.750 becomes 10:15:30.
            var modifiedRounded = new DateTime(localFileModified.Ticks - localFileModified.Ticks % TimeSpan.TicksPerSecond, localFileModified.Kind);

            var localFileCreated = ndClickFunctionality.GetCreatedTime(localDocument.Location);

            var ndModified = localDocument.Info.Attributes.Modified;

            bool needsUpload = false;

            var stringModifiedRounded = modifiedRounded.ToString("yyyy-MM-dd HH:mm:ss");
            // When the creation time and the truncated write time match to the second, the file is
            // treated as unedited and no upload is needed. Otherwise an upload is needed only if
            // the local write time is later than the server's Modified value.
            if (!localFileCreated.ToString("yyyy-MM-dd HH:mm:ss").Equals(stringModifiedRounded))
            {
               if (modifiedRounded > ndModified)
               {
                  needsUpload = true;
               }
            }

            return needsUpload;
         }
         catch (Exception ex)
         {
               logger.Error(ex, "Failed to determine if file needs upload");
            // On any failure the method reports that an upload is needed.
            return true;
         }
      }

      public void OpenLocalFile(LocalDocument localDocument, int openMode, bool useShellExecute)
      {
            ProcessStartInfo process = new System.Diagnostics.ProcessStartInfo();
            process.FileName = localDocument.Location;
            process.UseShellExecute = useShellExecute;

            // Mode 1 makes the file read-only. Any other value makes it writable.
            if (openMode == 1)
            {
                localDocument.ReadOnly = true;

                // SetAttributes replaces all of the file's attributes; Normal clears them all.
                File.SetAttributes(localDocument.Location, FileAttributes.ReadOnly);
            }
            else
            {
                localDocument.ReadOnly = false;

                File.SetAttributes(localDocument.Location, FileAttributes.Normal);
            }

            localDocument.Opened = DateTime.UtcNow;

            // The updated ReadOnly and Opened values are saved before the process starts, so they
            // stay saved even if Process.Start throws.
            documentManager.Save();

            Process.Start(process);
      }


      #endregion //methods
   }
}
