using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.COM;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Models;
using ZentaNor.NdClickClient.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ErrorCode = ZentaNor.NdClick.Contracts.Enums.ErrorCode;
using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace ZentaNor.NdClickClient
{
    public class FileManager : IFileManager
    {
        /// <summary>
        /// One less than int.MaxValue (2147483647), so IsOpen rejects files of about 2 GB or more.
        /// </summary>
        private const int MaxFileSizeBytes = 2147483646;
        private readonly INdClickFunctionality ndClickFunctionality;
        private readonly IRegistryAdapter registryAdapter;
        private readonly IHelperFunctions helperFunctions;
        private readonly INdClickLogger logger;
        private readonly IEchoingClientFacade echoingClientFacade;

        public FileManager(INdClickFunctionality ndClickFunctionality, IRegistryAdapter registryAdapter, IHelperFunctions helperFunctions,
                            INdClickLogger logger, IEchoingClientFacade echoingClientFacade)
        {
            this.ndClickFunctionality = ndClickFunctionality;
            this.registryAdapter = registryAdapter;
            this.helperFunctions = helperFunctions;
            this.logger = logger;
            this.echoingClientFacade = echoingClientFacade;
        }

        /// <summary>
        /// Win32 import returning the handle of the window that currently has the foreground focus.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Returns an anonymous object with Success (plus Message on refusal) rather than throwing.
        /// Only when batch is non-empty, marking a multi-document print, does a running Word
        /// instance with a UI cause a refusal.
        /// </summary>
        public object PrintFile(string doc, int ver, string docLocation, int copies, string batch)
        {
            var fileApp = PrintingHelper.GetAssociatedFileApp(docLocation);
            if (!string.IsNullOrEmpty(batch))
            {
                if (fileApp == AssociatedFileApp.MicrosoftWord && PrintingHelper.IsTheProcessWithUIRunning(fileApp))
                {
                    // The batch id is recorded the first time, so the user sees one message per
                    // batch rather than one per document; later documents in the same batch still
                    // fail, with only the debug log noting it.
                    if (!PrintingHelper.PrintedBatchExists(batch))
                    {
                        PrintingHelper.SetPrintedBatch(batch);

                        // Shown on a background task so the failure result is returned without
                        // waiting for the user to dismiss the message.
                        Task.Run(() =>
                        {
                            ndClickFunctionality.ShowErrorMessage("Please close Microsoft Word before printing multiple documents.");
                        });
                    }
                    logger.Debug($"{docLocation} Microsoft word is opened, failed to print.");
                    return new { Success = false, Message = "Microsoft word is opened" };

                }
            }

            // Printing reuses the document-obtain pipeline in locked mode. PrintCopiesCount is one
            // less than the requested copies, so copies = 3 sends 2 and copies = 1 sends 0.
            var obtainDocumentWorkerRequest = new ObtainDocumentWorkerRequest
            {
                Id = doc,
                Version = ver,
                Mode = ObtainDocumentMode.Locked,
                ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.Print,
                IsPrintRequest = true,
                PrintCopiesCount = copies - 1
            };

            // Success only means the request was handed to the facade; the returned object says
            // nothing about the print itself.
            echoingClientFacade.OpenDocument(obtainDocumentWorkerRequest);
            logger.Debug("Document PrintFile call succeeded");
            return new { Success = true };
        }

        /// <summary>
        /// Reports whether another handle holds the file. Opening with FileShare.None raises
        /// IOException when another process has it open, and that is mapped to true. A file that
        /// opens returns false after the size check.
        /// </summary>
        public bool IsOpen(string filePath)
        {
            FileStream stream = null;
            try
            {
                stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
                // Checked here because the stream is already open; an oversized file raises
                // FileException with FileSizeExceeded instead of returning a result.
                if (stream.Length > MaxFileSizeBytes)
                {
                    logger.Debug($"{filePath} size cannot exceed 2GB.");
                    throw new FileException($"File size cannot exceed 2GB.", ErrorCode.FileSizeExceeded);
                }

                return false;
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                // Releases the exclusive handle on every path, including when the size exception
                // is thrown.
                stream?.Close();
            }
        }

        /// <summary>
        /// Returns the created file's full path, or a message string when the extension has no
        /// usable ShellNew entry, so callers must tell the two apart. The extension is appended to
        /// the name as given and is expected with its leading dot: name Report and extension .txt
        /// give Report.txt.
        /// </summary>
        public string CreateFile(string extension, string name, string user, string apiHost)
        {
            var shellNewInfo = ShellNewInformation(extension);

            try
            {
                if (shellNewInfo == null)
                {
                    logger.Debug("Failed to create " + name + ", invalid file type " + extension + ".");
                    return "Invalid file type, no ShellNew key";
                }

                // NullFile produces an empty file, FileName copies a template file, and Data
                // writes the registry text; these three branches mirror the value names
                // ShellNewInformation accepts.
                if (shellNewInfo.Item1.Equals("NullFile"))
                {
                    logger.Debug("Created file " + name + "." + extension);
                    return CreateEmptyFile(name, extension, user, apiHost);
                }

                if (shellNewInfo.Item1.Equals("FileName"))
                {
                    logger.Debug("Created file " + name + "." + extension);
                    return CreateFileFromTemplate(shellNewInfo.Item2.ToString(), name, extension, user, apiHost);
                }

                if (shellNewInfo.Item1.Equals("Data"))
                {
                    logger.Debug("Created file " + name + "." + extension);
                    return CreateFileFromData(shellNewInfo.Item2.ToString(), name, extension, user, apiHost);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the helpers, including UnauthorizedAccessException from the path
                // checks, are logged and rethrown unchanged.
                logger.Error(e, "Failed to create " + name + " file.");
                throw;
            }
            return "Invalid ShellNew value";
        }

        /// <summary>
        /// Builds the list of extensions the user can create: HKEY_CLASSES_ROOT keys starting with
        /// a dot, minus the helper's extension list and .lnk/.nev. An extension is kept only when
        /// ShellNewInformation finds a creatable entry for it.
        /// </summary>
        public IEnumerable<DocumentTypeInfo> GetFileTypes()
        {
            var documentTypes = new List<DocumentTypeInfo>();
            var extensions = Registry.ClassesRoot.GetSubKeyNames().ToList();
            //removes all keys that don't start with a . as these are not extensions
            extensions.RemoveAll(u => !u.StartsWith("."));
            //removes all keys that are already known as read only file types
            extensions = extensions.Except(helperFunctions.GetExtensions()).ToList();
            extensions.Remove(".lnk");
            extensions.Remove(".nev");

            logger.Debug("Checking registry for creatable filetypes");
            for (var i = 0; i < extensions.Count; i++)
            {
                try
                {
                    var extension = extensions[i];
                    if (ShellNewInformation(extension) != null)
                    {
                        // The friendly name takes two lookups: the extension key's default value
                        // names a type key, and that type key's default value is the display text
                        // paired with the extension.
                        var type = extension;
                        //certain extensions point to an alternate key for type information - look there to get the type name for the user friendly name
                        if (extension.StartsWith("."))
                        {
                            type = Registry.ClassesRoot.OpenSubKey(extension).GetValue(string.Empty).ToString();
                        }
                        documentTypes.Add(new DocumentTypeInfo(extension, Registry.ClassesRoot.OpenSubKey(type).GetValue(string.Empty).ToString()));
                    }
                }
                catch
                {
                    // A missing type key or default value throws in the lookups above; that
                    // extension is logged and skipped, so one bad entry does not end the scan.
                    logger.Debug("Unable to add filetype " + extensions[i]);
                }
            }
            logger.Debug($"FileTypes call finished with {documentTypes.Count} types of files");
            return documentTypes;
        }

        /// <summary>
        /// Chooses between the folder picker and the multi-file picker; jsonFormat only affects the
        /// file picker.
        /// </summary>
        public List<object> SelectForImport(bool selectFolder, bool jsonFormat)
        {
            if (selectFolder)
            {
                return SelectFolderForImport();
            }
            return SelectFilesForImport(jsonFormat);
        }


        /// <summary>
        /// A version that does not parse as an integer, including null, opens the document without
        /// a version. actionMode is cast to OpenAction as it is.
        /// </summary>
        public void OpenWithRenviDex(string documentId, int actionMode, string version = null)
        {
            if (int.TryParse(version, out int ver))
            {
                echoingClientFacade.OpenDocument(documentId, (OpenAction)actionMode, ver);
            }
            else
            {
                echoingClientFacade.OpenDocument(documentId, (OpenAction)actionMode, null);
            }
        }

        private string CreateEmptyFile(string fileName, string extension, string user, string apiHost)
        {
            var storageLocation = ndClickFunctionality.GetFileStorageLocation();
            var path = storageLocation + @"\" + apiHost + @"\" + user + @"\";
            // These checks run before any directory is created. A user or apiHost containing ..
            // segments that resolve outside storage throws before the disk is touched.
            EnsureWithinFolder(storageLocation, path);
            EnsureWithinFolder(path, path + fileName + extension);
            Directory.CreateDirectory(path);
            var filePath = path + fileName + extension;
            for (var fileVersion = 0; File.Exists(filePath); fileVersion++)
            {
                filePath = path + FileNameNormalization.BuildFileName(fileName, extension, fileVersion);
                EnsureWithinFolder(path, filePath);
            }
            File.Create(filePath).Dispose();
            return filePath;
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath, which collapses .. segments, then requires a
        /// prefix match. The separator added to folder makes the match end at a folder boundary, so
        /// C:\Echo\ does not prefix C:\Echo2\a.txt. The comparison ignores case, as Windows paths
        /// do.
        /// </summary>
        private static void EnsureWithinFolder(string folder, string path)
        {
            var folderFullPath = Path.GetFullPath(folder + @"\");
            var fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The path is outside of the file storage location");
            }
        }

        /// <summary>
        /// Picks a free name the same way as CreateEmptyFile, then copies the ShellNew template to
        /// it. A relative template name is searched for in the user's Templates folder, then the
        /// all-users Templates folder, then systemroot\shellnew, and the first one that exists is
        /// used. If none exists, an empty file is created instead.
        /// </summary>
        private string CreateFileFromTemplate(string template, string fileName, string extension, string user, string apiHost)
        {
            var storageLocation = ndClickFunctionality.GetFileStorageLocation();
            var path = storageLocation + @"\" + apiHost + @"\" + user + @"\";
            EnsureWithinFolder(storageLocation, path);
            var filePath = path + fileName + extension;
            EnsureWithinFolder(path, filePath);
            Directory.CreateDirectory(path);
            if (File.Exists(filePath))
            {
                string newFileName;
                int fileVersion = 0;
                do
                {
                    // The post-increment passes the current value, so versions 0, 1, 2 are tried
                    // in order, as in the other creators.
                    newFileName = FileNameNormalization.BuildFileName(fileName, extension, fileVersion++);
                    filePath = path + newFileName;
                    EnsureWithinFolder(path, filePath);
                } while (File.Exists(filePath));

            }

            // A rooted template path skips the search and goes straight to File.Copy.
            if (!Path.IsPathRooted(template))
            {
                logger.Debug("User's " + extension + " template is not a rooted path");
                if (File.Exists(Environment.ExpandEnvironmentVariables("%Userprofile%") + @"\Templates\" + template))
                {
                    template = Environment.ExpandEnvironmentVariables("%Userprofile%") + @"\Templates\" + template;
                }
                else if (File.Exists(Environment.ExpandEnvironmentVariables("%Allusersprofile%") + @"\Templates\" + template))
                {
                    template = Environment.ExpandEnvironmentVariables("%Allusersprofile%") + @"\Templates\" + template;
                }
                else if (File.Exists(Environment.ExpandEnvironmentVariables("%systemroot%") + @"\shellnew\" + template))
                {
                    template = Environment.ExpandEnvironmentVariables("%systemroot%") + @"\shellnew\" + template;
                }
                else
                {
                    logger.Debug("Unable to find " + extension + " template, creating empty file");
                    File.Create(filePath).Dispose();
                    return filePath;
                }
            }

            try
            {
                // File.Copy without overwrite; the target name was checked to be free just above.
                File.Copy(template, filePath);
            }
            catch (Exception e)
            {
                logger.Error(e, "Unable to copy template.");
                throw e;
            }
            return filePath;
        }

        /// <summary>
        /// Uses the same naming as the other creators, but path has no trailing separator here, so
        /// one is added at each join. The ShellNew Data value is written to the new file as text.
        /// </summary>
        private string CreateFileFromData(string data, string fileName, string extension, string user, string apiHost)
        {
            var storageLocation = ndClickFunctionality.GetFileStorageLocation();
            var path = storageLocation + @"\" + apiHost + @"\" + user;
            EnsureWithinFolder(storageLocation, path);
            var filePath = path + @"\" + fileName + extension;
            EnsureWithinFolder(path, filePath);
            Directory.CreateDirectory(path);

            for (var fileVersion = 0; File.Exists(filePath); fileVersion++)
            {
                filePath = path + @"\" + FileNameNormalization.BuildFileName(fileName, extension, fileVersion);
                EnsureWithinFolder(path, filePath);
            }

            // Append mode is used on a name that was just found free, so the file is created
            // holding only data.
            using (StreamWriter tw = new StreamWriter(filePath, true))
            {
                tw.Write(data);
            }
            return filePath;
        }

        /// <summary>
        /// Depth-first search for a ShellNew key under the extension key and its subkeys, such as
        /// .ext\SomeType\ShellNew. It returns the first value named NullFile, FileName or Data (in
        /// any casing), with its value as a string, in the order GetValueNames yields them. A
        /// ShellNew key without one of these names is not searched further, and the scan moves to
        /// the next sibling. Any registry error is logged and yields null, the same as not found.
        /// </summary>
        private Tuple<string, string> ShellNewInformation(string extension)
        {
            try
            {
                var subKeys = registryAdapter.GetSubKeyNames(RegistryHive.ClassesRoot, extension, false);
                foreach (var subKey in subKeys)
                {
                    if (subKey.Equals("ShellNew"))
                    {
                        var valueNames = registryAdapter.GetValueNames(RegistryHive.ClassesRoot, extension + @"\" + subKey, false);
                        foreach (var valueName in valueNames)
                        {
                            if (valueName.Equals("NullFile", StringComparison.InvariantCultureIgnoreCase) ||
                                valueName.Equals("FileName", StringComparison.InvariantCultureIgnoreCase) ||
                                valueName.Equals("Data", StringComparison.InvariantCultureIgnoreCase))
                            {
                                return new Tuple<string, string>(valueName, registryAdapter.GetValue(RegistryHive.ClassesRoot, extension + @"\" + subKey, valueName, false).ToString());
                            }
                        }
                    }
                    else
                    {
                        var item = ShellNewInformation(extension + @"\" + subKey);
                        if (item != null)
                        {
                            return item;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("ShellNewInformation error - " + e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Returns an empty list on cancel or an empty selection; otherwise the list holds the
        /// single selected path.
        /// </summary>
        private List<object> SelectFolderForImport()
        {
            var pathCollection = new List<object>();

            using (var dlg = new FolderBrowserDialog())
            {
                DialogResult result = (new Invoker(dlg)).Invoke();

                if (DialogResult.OK == result)
                {
                    if (string.IsNullOrWhiteSpace(dlg.SelectedPath))
                    {
                        logger.Debug("The FolderBrowserDialog was closed without folder selected");
                        return pathCollection;
                    }
                    logger.Debug("The FolderBrowserDialog was closed with folder selected");
                    pathCollection.Add(dlg.SelectedPath);
                }
            }

            return pathCollection;
        }

        /// <summary>
        /// Lets the user pick several files. Files whose extension the helper prohibits are left
        /// out and listed together in one error box after the dialog closes. The rest are returned
        /// as path strings or, when jsonFormat is set, as objects with FilePath and FileSize in
        /// bytes.
        /// </summary>
        private List<object> SelectFilesForImport(bool jsonFormat)
        {
            var pathCollection = new List<object>();

            var errorMessageBuilder = new StringBuilder();
            var invalidExtensionsList = new List<string>();
            using (var dlg = new OpenFileDialog())
            {
                dlg.Multiselect = true;
                DialogResult result = (new Invoker(dlg)).Invoke();

                if (DialogResult.OK == result)
                {
                    logger.Debug("The OpenFileDialog was closed with documents selected");
                    foreach (var fileString in dlg.FileNames)
                    {
                        //checks if the file has a prohibited extension
                        if (!helperFunctions.EndsInProhibitedExtension(fileString))
                        {
                            if (!jsonFormat)
                            {
                                pathCollection.Add(fileString);
                            }
                            else
                            {
                                // FileInfo.Length reads the file's size at the moment of
                                // selection.
                                var fileInfo = new FileInfo(fileString);
                                var file = new { FilePath = fileString, FileSize = fileInfo.Length };
                                pathCollection.Add(file);
                            }
                        }
                        else
                        {
                            invalidExtensionsList.Add(fileString);
                        }

                    }
                }
            }

            // One box covers all rejected files, and its text tells the user the remaining files
            // go ahead.
            if (invalidExtensionsList.Count > 0)
            {
                errorMessageBuilder.Append("The following files could not be uploaded due to their file type:");
                errorMessageBuilder.AppendLine();
                errorMessageBuilder.AppendLine();

                foreach (var invalidExtension in invalidExtensionsList)
                {
                    errorMessageBuilder.AppendLine(invalidExtension);
                }

                errorMessageBuilder.AppendLine();
                errorMessageBuilder.Append("All other selected files will be uploaded.");

                MessageBox.Show(errorMessageBuilder.ToString(), "Unable to Upload", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return pathCollection;
        }
    }
}
