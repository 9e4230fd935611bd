using System;
using System.Diagnostics;
using System.IO;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Dal
{
    internal static class MigrationHelper
    {
        private static readonly Lazy<TraceSource> traceSource = new Lazy<TraceSource>(() => new TraceSource(TRACESOURCE_NAME));

        /// <summary>
        /// Doubles single quotes for use inside a single-quoted SQL literal: "it's" becomes
        /// "it''s". A null value throws.
        /// </summary>
        public static string SqlEscape(this string value)
        {
            return value.Replace("'", "''");
        }

        private const string TRACESOURCE_NAME = "ZentaNor.Client.Dal"; 
        /// <summary>
        /// Tries counter 0, 1, 2… until no file exists. It then creates an empty file to reserve
        /// the name, so the returned path always exists.
        /// </summary>
        private static string CreateUniqueFile(string folder, string fileName)
        {
            var count = 0;
            string localFileName;
            do
            {
                localFileName = FileNameNormalization.GetFullLocalFileName(folder, fileName, count++);
            } while (File.Exists(localFileName));

            File.Create(localFileName).Close();            
            return localFileName;
        }
        
        /// <summary>
        /// Copy then delete: if the delete fails, the source stays and is only traced. The move is
        /// still journaled as successful. The return value is empty when the source is missing or a
        /// failure occurs before a name is reserved.
        /// </summary>
        private static string MoveFileToFolder(Type migrationId, string userId, string docId, int docVersion, string filePath, string journalAction, Func<string, string> getDestinationFolder)
        {
            var destinationFilePath = string.Empty;

            try
            {
                if (File.Exists(filePath))
                {
                    var destinationFolder = getDestinationFolder.Invoke(filePath);
                    FileSystemPathsProvider.CreateDirectoryIfNotExist(destinationFolder);
                    destinationFilePath = CreateUniqueFile(destinationFolder, Path.GetFileName(filePath));
                    // Overwrite is required because CreateUniqueFile already created the empty
                    // placeholder at this path.
                    File.Copy(filePath, destinationFilePath, true);
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch(Exception exception)
                    {
                        TraceInformation(migrationId, "Unable to Delete file: {0}{1}{2}", filePath, Environment.NewLine, exception);
                    }

                    TraceInformation(migrationId, "File has been moved to the destination folder{0}\tfrom '{1}'{0}\tto   '{2}'", Environment.NewLine, filePath, destinationFilePath);
                    JournalHelper.AddRecord(journalAction, userId, docId, docVersion, filePath, new OperationResult(destinationFilePath));
                }
                else
                {
                    TraceInformation(migrationId, "Failed move to the destination folder. Could not find file: " + filePath);
                    JournalHelper.AddRecord(journalAction, userId, docId, docVersion, filePath, new OperationResult("Could not find file", OperationStatus.Error));
                }
            }
            catch (Exception e)
            {
                TraceInformation(migrationId, "Failed move to the destination folder{0}\tfrom '{1}'{0}\tto   '{2}'{0}{3}", Environment.NewLine, filePath, destinationFilePath, e);
                JournalHelper.AddRecord(journalAction, userId, docId, docVersion, filePath, new OperationResult(e.Message, OperationStatus.Error));
            }

            return destinationFilePath;
        }

        /// <summary>
        /// This method traces call details in TraceSource "ZentaNor.Client.Dal"
        /// </summary>
        /// <param name="type"><Type /> from DataHelpers namespace</param>
        /// <param name="formatter">Trace Message formatter</param>
        /// <param name="args">Trace Message formatter arguments</param>
        public static void TraceInformation(Type type, string formatter, params object[] args)
        {
            // If type is null, the message is written without the "[Name]: " prefix.
            var traceSign = string.Empty;
            try
            {
                traceSign = string.Format("[{0}]: ", type.Name);
            }
            catch
            {
            }

            // Tracing never throws: formatting or trace failures fall back to Trace.WriteLine. An
            // empty args array still goes through Format, so literal braces in formatter end up
            // there.
            try
            {
                var traceMessage = args != null ? string.Format(formatter, args) : formatter;
                traceSource.Value.TraceInformation(traceSign + traceMessage);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(traceSign + ex, "Cannot Trace to " + TRACESOURCE_NAME);
            }
        }

        /// <summary>
        /// Get Echo folder path given path to file from day cache
        /// </summary>
        /// <param name="localFileName">Full or relative path to file in day echo cache</param>
        /// <example>
        ///  var folderPath = GetEchoFolderPath(@"C:\ProgramData\ZentaNor\2.1.7\Documents\4636B61-sd4a-5ef4-9de6-8a4g0dba90bge\1\20141113\File1.docx");
        ///  Will return "C:\ProgramData\ZentaNor\2.1.7\Documents\4636B61-sd4a-5ef4-9de6-8a4g0dba90bge\1"
        /// </example>
        public static string GetEchoFolderPath(string localFileName)
        {
            // Relative paths resolve against the current directory. Two levels are stripped, so a
            // file directly under a root-level folder gives the drive root.
            return Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(localFileName)));
        }

        /// <summary>
        /// Move the given file to the "backup" folder.
        /// </summary>
        /// <param name="migrationId">Id of migration this method has been called from</param>
        /// <param name="userId">User Id</param>
        /// <param name="docId">Document Id</param>
        /// <param name="docVersion">Document version</param>
        /// <param name="localFileName">Path to file, that should be moved to the backup folder</param>
        public static void MoveFileToBackupFolder(Type migrationId, string userId, string docId, int docVersion, string localFileName)
        {
            // The backup folder is a "backup" subfolder beside the file: "C:\X\f.docx" goes to
            // "C:\X\backup".
            MoveFileToFolder(migrationId, userId, docId, docVersion, localFileName, "Moved to backup folder", path => Path.Combine(Path.GetDirectoryName(localFileName), "backup"));
        }

        /// <summary>
        /// Move the given file to the given folder.
        /// </summary>
        /// <param name="migrationId">Id of migration this method has been called from</param>
        /// <param name="userId">User Id</param>
        /// <param name="docId">Document Id</param>
        /// <param name="docVersion">Document version</param>
        /// <param name="filePath">Path to file, that should be moved to the backup folder</param>
        /// <param name="destinationFolder">Destination folder</param>
        /// <param name="journalAction">Journal action</param> 
        /// <returns>The path where file has been moved to</returns>
        public static string MoveFileToFolder(Type migrationId, string userId, string docId, int docVersion, string filePath, string destinationFolder, string journalAction)
        {
            return MoveFileToFolder(migrationId, userId, docId, docVersion, filePath, "Move File", path => destinationFolder);
        }
    }
}
