using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Rest.Contracts.Models;
using DocumentInfo = ZentaNor.Client.COM.Models.DocumentInfo;
using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;

namespace ZentaNor.Client.Extensibility.Helpers
{
    /// <summary>
    /// Provides methods for save document methods (SaveWithSubversioning, SubmitToCabinet).
    /// </summary>
    public class SaveOperationHelper
    {
        /// <summary>
        /// Zentanor supported extension characters.
        /// </summary>
        public const string DotCharacter = ".";

        /// <summary>
        /// Character to split extension string.
        /// </summary>
        public const char ExtensionDelimiter = '|';
        
        /// <summary>
        /// Populates the save result with the result data or raises the save finished event with the result
        /// data or both.
        /// </summary>
        /// <param name="eventSender">Sender of the event.</param>
        /// <param name="asyncEventHelper">The helper for raising events asynchronously.</param>
        /// <param name="callBack">Callback method of the save finished event.</param>
        /// <param name="saveResult">Object the invoking process got to handle the result.</param>
        /// <param name="result">Information about the result of the process.</param>
        /// <param name="originalFilePath">Path of the processed file before the process.</param>
        /// <param name="savedFilePath">Path of the processed file after the process.</param>
        /// <param name="documentInfo">Document metadata information.</param>
        /// <param name="raiseEvent">A flag indicating if the save results should be populated using a event.</param>
        public static void PopulateSaveResult(object eventSender,
                                              AsyncEventHelper asyncEventHelper,
                                              SaveResultEventHandler callBack,
                                              ISaveResult saveResult,
                                              ExtensibilityResult result,
                                              string originalFilePath = null,
                                              string savedFilePath = null,
                                              DocumentInfo documentInfo = null,
                                              bool raiseEvent = true)
        {
            // Raising the event and filling the result are independent. The event depends on
            // raiseEvent, while a non-null saveResult is always initialized.
            if (raiseEvent)
            {
                // The event argument is built and traced even when callBack is null. The helper
                // only invokes the callback if the condition holds at raise time.
                var eventArg = new SaveEventArg(result, originalFilePath, savedFilePath, documentInfo);
                TraceHelper.TraceEvent(callBack, typeof(SaveEventArg), eventArg);
                asyncEventHelper.RaiseAsyncEvent(() => callBack != null,
                                                 () => callBack(eventSender, eventArg));
            }

            saveResult.NullCheck(i => i.InitializeResult(result, originalFilePath, savedFilePath, documentInfo));
        }

        /// <summary>
        /// Populates the save result with the result data or raises the save finished event with the result
        /// data or both.
        /// </summary>
        /// <param name="eventSender">Sender of the event.</param>
        /// <param name="asyncEventHelper">The helper for raising events asynchronously.</param>
        /// <param name="callBack">Callback method of the save finished event.</param>
        /// <param name="saveResult">Object the invoking process got to handle the result.</param>
        /// <param name="result">Information about the result of the process.</param>
        /// <param name="originalFilePath">Path of the processed file before the process.</param>
        /// <param name="raiseEvent">A flag indicating if the save results should be populated using a event.</param>
        public static void PopulateSaveErrorResult(object eventSender,
                                                   AsyncEventHelper asyncEventHelper,
                                                   SaveResultEventHandler callBack,
                                                   ISaveResult saveResult,
                                                   ExtensibilityResult result,
                                                   string originalFilePath = null,
                                                   bool raiseEvent = true)
        {
            // Error results carry an empty saved path rather than null, and no document info.
            PopulateSaveResult(eventSender,
                               asyncEventHelper,
                               callBack,
                               saveResult,
                               result,
                               originalFilePath: originalFilePath,
                               savedFilePath: string.Empty,
                               raiseEvent: raiseEvent);
        }

        /// <summary>
        /// Populates the save result with the result data or raises the save finished event with the result
        /// data or both.
        /// </summary>
        /// <param name="eventSender">Sender of the event.</param>
        /// <param name="asyncEventHelper">The helper for raising events asynchronously.</param>
        /// <param name="callBack">Callback method of the save finished event.</param>
        /// <param name="saveResult">Object the invoking process got to handle the result.</param>
        /// <param name="result">Information about the result of the process.</param>
        /// <param name="originalFilePath">Path of the processed file before the process.</param>
        /// <param name="raiseEvent">A flag indicating if the save results should be populated using a event.</param>
        public static void PopulateSaveErrorResult(object eventSender,
                                                   AsyncEventHelper asyncEventHelper,
                                                   SaveWithSubVersioningResultEventHandler callBack,
                                                   ISaveWithSubVersioningResult saveResult,
                                                   ExtensibilityResult result,
                                                   string originalFilePath,
                                                   bool raiseEvent)
        {
            if (raiseEvent)
            {
                // Subversioning errors use the same convention: empty saved path and null document
                // info.
                var eventArg = new SaveWithSubVersioningEventArg(result, originalFilePath, string.Empty, null);
                TraceHelper.TraceEvent(callBack, typeof(SaveEventArg), eventArg);
                asyncEventHelper.RaiseAsyncEvent(() => callBack != null,
                                                 () => callBack(eventSender, eventArg));
            }

            saveResult.NullCheck(i => i.InitializeResult(result, originalFilePath, string.Empty, null));
        }

        /// <summary>
        /// Retrieves the profile of a document.
        /// </summary>
        /// <param name="documentsAdapter">The adapter providing the service call.</param>
        /// <param name="documentId">Id of the document.</param>
        /// <returns>Profile attribute information</returns>
        public static List<ProfileAttribute> GetDocumentProfile(IZentaNorAdapter documentsAdapter, string documentId)
        {
            // Blank or null Ids return null, so callers with missing echo info get no profile.
            if (string.IsNullOrWhiteSpace(documentId))
            {
                return null;
            }

            var documentInfo = documentsAdapter.GetDocumentInfo(documentId,
                                                                optionalAttributes: OptionalAttributesHolder
                                                                                   .SaveOperationHelperGetDocumentProfile)
                                               .ToResult();
            // A null document info yields a null profile rather than an empty list.
            return documentInfo?.ProfileAttributes;
        }

        /// <summary>
        /// Configures the list of save command objects for handling the save document process.
        /// </summary>
        /// <param name="documentsAdapter">The adapter providing the service call.</param>
        /// <param name="saveCommand">Raw save command object.</param>
        /// <param name="populateApiSaveResultData">Object which contains the save results.</param>
        /// <param name="checkin">Will the new version directly be checked in?</param>
        /// <param name="saveTargetSelectedEvent">Event gets raised after the save target has been selected.</param>
        /// <param name="context">Authorization context object.</param>
        /// <param name="navigationPath">Original folder path of the saved file.</param>        
        /// <returns>The configured save command.</returns>
        public static BaseAfterSaveCommand ConfigureSaveCommand(IZentaNorAdapter documentsAdapter,
                                                                BaseAfterSaveCommand saveCommand,
                                                                PopulateApiSaveResultData populateApiSaveResultData,
                                                                bool checkin,
                                                                SaveTargetSelectedEventHandler saveTargetSelectedEvent = null,
                                                                Common.Contracts.AutorizationContextBase context = null,
                                                                string navigationPath = null)
        {
            BaseAfterSaveCommand currentCommand = saveCommand;
            var resultSetFailedCommand = default(ApiPopulateSaveFailedResultCommand);

            while (null != currentCommand)
            {
                // One failure command is created on the first pass and shared by every command in
                // the chain, so every failure path fills the same populateApiSaveResultData. A
                // null saveCommand creates none and returns null.
                if (null == resultSetFailedCommand)
                {
                    resultSetFailedCommand = new ApiPopulateSaveFailedResultCommand(populateApiSaveResultData);
                }

                // An existing failure handler is kept, but both its outcomes lead to the shared
                // failure command, so the save is still reported as failed even when that handler
                // itself succeeds.
                if (null != currentCommand.OnFail)
                {
                    currentCommand.OnFail.OnFail = resultSetFailedCommand;
                    currentCommand.OnFail.OnSuccess = resultSetFailedCommand;
                }
                else
                {
                    currentCommand.OnFail = resultSetFailedCommand;
                }

                // The SavedEventCommand ends the configuration. Commands after it in the OnSuccess
                // chain get no failure handler and no save target handler.
                if (currentCommand is SavedEventCommand)
                {
                    var command = (SavedEventCommand)currentCommand;

                    // The server profile is read once the SavedEventCommand is found. A missing
                    // echo info or blank Id gives a null profile without a service call.
                    populateApiSaveResultData.ServerDocumentProfile = GetDocumentProfile(documentsAdapter,
                                                                                         command.DocumentEchoInfo?.Id);

                    context?.SetValue(command.DocumentEchoInfo?.Id, navigationPath);

                    // With checkin, the SavedEventCommand's OnSuccess is replaced by a checkin
                    // command that receives the result data. Without it, the SavedEventCommand
                    // receives the data itself.
                    if (checkin)
                    {
                        var checkinCommand = new ApiCheckinDocumentCommand(command.DocumentEchoInfo,
                                                                           populateApiSaveResultData);
                        command.OnSuccess = checkinCommand;
                    }
                    else
                    {
                        command.PopulateApiSaveResultData = populateApiSaveResultData;
                    }

                    break;
                }

                // Only save document commands before the SavedEventCommand receive the save target
                // handler, and only when one was given.
                if (null != saveTargetSelectedEvent && currentCommand is BaseSaveDocumentCommand)
                {
                    ((BaseSaveDocumentCommand)currentCommand).SaveTargetSelectedHandler = saveTargetSelectedEvent;
                }

                currentCommand = currentCommand.OnSuccess;
            }

            return saveCommand;
        }

        /// <summary>
        /// Parses the extension string.
        /// </summary>
        /// <param name="extensionsString">The extension string.</param>
        /// <returns>Collection with valid extension items.</returns>
        public static List<DocumentTypeFilterItem> ParseExtensionsString(string extensionsString)
        {
            var supportedExtensions = new List<DocumentTypeFilterItem>();
            // Outer delimiters are trimmed so "|Word|.docx|" still splits into two parts rather
            // than four. A null string fails here before any check.
            extensionsString = extensionsString.Trim(ExtensionDelimiter);

            string[] extensions = extensionsString.Split(ExtensionDelimiter);

            // The string must hold Title|Extension pairs, so an odd part count means a pair is
            // incomplete. For example, "Word|.docx|Text|txt" yields Word/docx and Text/txt. An
            // empty string splits into one empty part and is rejected here.
            if (null == extensions || 0 != extensions.Length % 2)
            {
                throw new ArgumentException("Error occurrence on parsing supported extensions.");
            }

            for (int i = 0; i < extensions.Length; i += 2)
            {
                // Only one leading dot is stripped: ".docx" gives "docx" and "..x" gives ".x".
                string fileExtension = extensions[i + 1].Trim();

                supportedExtensions.Add(new DocumentTypeFilterItem
                {
                    Title = extensions[i].Trim(),
                    Extension = fileExtension.StartsWith(DotCharacter) ? fileExtension.Substring(1)
                                                                       : fileExtension
                });
            }

            return supportedExtensions;
        }
    }
}
