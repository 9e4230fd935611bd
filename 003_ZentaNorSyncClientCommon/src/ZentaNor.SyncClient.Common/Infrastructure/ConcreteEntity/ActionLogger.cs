/*
 * Builds structured log entries for sync activity and hands them to an IActionLoggerHelper, which
 * creates each LogEntry and writes it. Every public Log overload follows the same order: create an
 * entry from a message or formatted text, copy fields of the given object into the entry's
 * ExtendedProperties through a private Extend… method, then pass the entry back to the helper. The
 * Extend… methods share the entry's ExtendedProperties dictionary, so keys added for one object
 * must not clash with keys added for another on the same entry. HTTP failures and exceptions use
 * fixed message texts from ActionTextHelper instead of caller text.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class ActionLogger : IActionLogger
    {
        /// <summary>
        /// Upper bound, in bytes, on a failed response body that is read into the log; only bodies
        /// whose declared length is below this are read.
        /// </summary>
        private const int MaxContentSize = 1024;
        /// <summary>
        /// Key format handed to the helper when several change commands go into one entry, so each
        /// command's properties can be keyed apart.
        /// </summary>
        private const string ChangeCommandLogKeyFormat = "Command {0}";

        private readonly IActionLoggerHelper actionLoggerHelper;

        public ActionLogger(IActionLoggerHelper actionLoggerHelper)
        {
            this.actionLoggerHelper = actionLoggerHelper;
        }

        public void Log(string message)
        {
            actionLoggerHelper.Log(actionLoggerHelper.CreateLogEntry(message));
        }

        /// <summary>
        /// string.Format throws FormatException if the format refers to more placeholders than args
        /// supplies, so callers must keep format and args in step.
        /// </summary>
        public void Log(string format, params string[] args)
        {
            actionLoggerHelper.Log(actionLoggerHelper.CreateLogEntry(string.Format(format, args)));
        }

        public void Log(string message, IEnumerable<ChangeCommand> changeCommands)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(message);

            // The helper receives the whole command list, the per-command property builder and the
            // key format, and yields finished key/value pairs that are copied into the entry as
            // they come.
            foreach (var extendedProperty in actionLoggerHelper.PrepareForLogExtendedProperties(changeCommands, GetChangeCommandProperties, ChangeCommandLogKeyFormat))
            {
                logEntry.ExtendedProperties.Add(extendedProperty.Key, extendedProperty.Value);
            }

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(string message, ChangeCommand command, PullActionSkipReason skipReason = PullActionSkipReason.None)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(message);

            // A None reason adds no key, so entries for commands that were not skipped carry only
            // the command properties.
            if (skipReason != PullActionSkipReason.None)
            {
                logEntry.ExtendedProperties.Add(nameof(PullActionSkipReason), skipReason);
            }

            // Runs after the skip reason is added; the command keys never include
            // "PullActionSkipReason", so the two cannot collide in the dictionary.
            ExtendLogPropertiesWithCommandProperties(logEntry, command);

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(string message, PushActionBase pushAction, PushActionSkipReason skipReason = PushActionSkipReason.None, string resolvedStrategyName = null)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(message);

            // Every push entry gets exactly one LogEventType key: skipped when a reason other than
            // None is given, executed otherwise.
            if (skipReason != PushActionSkipReason.None)
            {
                AddLogEventType(logEntry, LogEventType.PushActionHasBeenSkipped);

                logEntry.ExtendedProperties.Add(nameof(PushActionSkipReason), skipReason);
            }
            else
            {
                AddLogEventType(logEntry, LogEventType.PushActionHasBeenExecuted);
            }

            // Adds nothing when no strategy name is passed, which is the default.
            AddResolvedStrategyName(logEntry, resolvedStrategyName);

            ExtendLogPropertiesWithPushActionProperties(logEntry, pushAction);

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(string message, ShowStandardBalloonMessage balloonMessage)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(message);

            ExtendLogPropertiesWithBalloonMessageProperties(logEntry, balloonMessage);

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(string message, SyncItem syncItem)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(message);

            ExtendLogPropertiesWithSyncItemProperties(logEntry, syncItem);

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(string message, string methodName, OperationResult operationResult)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(message);

            ExtendLogPropertiesWithOperationResultProperties(logEntry, methodName, operationResult);

            actionLoggerHelper.Log(logEntry);
        }

        /// <summary>
        /// Only the args are formatted into the message; the document details go into extended
        /// properties, not into the text.
        /// </summary>
        public void Log(string format, NdDocumentInformation ndDocumentInfo, params string[] args)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(string.Format(format, args));

            ExtendLogPropertiesWithNdDocumentInfoProperties(logEntry, ndDocumentInfo);

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(string format, NdDocumentStat ndDocumentInfo, params string[] args)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(string.Format(format, args));

            ExtendLogPropertiesWithNdDocumentStatProperties(logEntry, ndDocumentInfo);

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(string format, SyncItem syncItem, NdDocumentStat docInfo, params string[] args)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(string.Format(format, args));

            // The local item's keys carry a "LocalFile_" prefix because the document-stat step
            // that follows also adds Name and SyncMod; without the prefix, Add would throw on the
            // duplicate key.
            ExtendLogPropertiesWithLocalSyncItemProperties(logEntry, syncItem);
            ExtendLogPropertiesWithNdDocumentStatProperties(logEntry, docInfo);

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(string format, SyncItem syncItem, params string[] args)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(string.Format(format, args));

            ExtendLogPropertiesWithSyncItemProperties(logEntry, syncItem);

            actionLoggerHelper.Log(logEntry);
        }

        /// <summary>
        /// Each line is stored under its 1-based position as the key, so three lines give keys "1",
        /// "2" and "3".
        /// </summary>
        public void Log(string format, List<string> lines, params string[] args)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(string.Format(format, args));
            var logEntryProperties = logEntry.ExtendedProperties;
            var count = 0;
            foreach (var line in lines)
            {
                count++;
                logEntryProperties.Add(count.ToString(), line);
            }

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(HttpResponseMessage message)
        {
            // The entry text is the fixed failed-response message; the details of the response and
            // its request are added as properties.
            var logEntry = actionLoggerHelper.CreateLogEntry(ActionTextHelper.FailedResponseMessage);

            ExtendLogPropertiesWithResponseMessageDetails(logEntry, message);

            actionLoggerHelper.Log(logEntry);
        }

        public void Log(Exception exception)
        {
            var logEntry = actionLoggerHelper.CreateLogEntry(ActionTextHelper.ExceptionMessage);

            ExtendLogPropertiesWithExceptionDetails(logEntry, exception);

            // Only this overload passes actionFromExceptionLog as true to the helper.
            actionLoggerHelper.Log(logEntry, actionFromExceptionLog: true);
        }

        #region private

        private void ExtendLogPropertiesWithCommandProperties(LogEntry logEntry, ChangeCommand command)
        {
            // Does nothing when either argument is null, so a null command yields a plain message
            // entry.
            if (logEntry != null && command != null)
            {
                var logEntryProperties = logEntry.ExtendedProperties;
                foreach (var cmdProp in GetChangeCommandProperties(command))
                {
                    logEntryProperties.Add(cmdProp.Key, cmdProp.Value);
                }
            }
        }

        /// <summary>
        /// Builds a fresh dictionary per command; it is used both for a single command and, through
        /// the helper, for each item of a command list.
        /// </summary>
        private IDictionary<string, object> GetChangeCommandProperties(ChangeCommand changeCommand)
        {
            var changeCommandProperties = new Dictionary<string, object>();

            // Each text field is passed to IsNullOrWhitespaceCheck with a callback that adds it
            // under the property's own name.
            changeCommand.Command.IsNullOrWhitespaceCheck(command => changeCommandProperties.Add(nameof(ChangeCommand.Command), command));
            changeCommand.Name.IsNullOrWhitespaceCheck(name => changeCommandProperties.Add(nameof(ChangeCommand.Name), name));
            changeCommand.Path.IsNullOrWhitespaceCheck(path => changeCommandProperties.Add(nameof(ChangeCommand.Path), path));
            changeCommand.ItemId.IsNullOrWhitespaceCheck(itemId => changeCommandProperties.Add(nameof(ChangeCommand.ItemId), itemId));
            changeCommand.ItemIdentifier.IsNullOrWhitespaceCheck(identifier => changeCommandProperties.Add(nameof(ChangeCommand.ItemIdentifier), identifier));
            changeCommand.ParentContainerId.IsNullOrWhitespaceCheck(parentContainerId => changeCommandProperties.Add(nameof(ChangeCommand.ParentContainerId), parentContainerId));

            // The version number and the two dates go through NullCheck rather than the whitespace
            // check.
            changeCommand.OfficialVersionNumber.NullCheck(officialVersionNumber => changeCommandProperties.Add(nameof(ChangeCommand.OfficialVersionNumber), officialVersionNumber));

            changeCommand.ItemCreatedDate.NullCheck(itemCreatedDate => changeCommandProperties.Add(nameof(ChangeCommand.ItemCreatedDate), itemCreatedDate));
            changeCommand.ItemModifiedDate.NullCheck(itemModifiedDate => changeCommandProperties.Add(nameof(ChangeCommand.ItemModifiedDate), itemModifiedDate));

            // IsContainer and SyncMod are added with no check, so every command's property set
            // includes these two keys.
            changeCommandProperties.Add(nameof(ChangeCommand.IsContainer), changeCommand.IsContainer);
            changeCommandProperties.Add(nameof(ChangeCommand.SyncMod), changeCommand.SyncMod);

            return changeCommandProperties;
        }

        private void ExtendLogPropertiesWithBalloonMessageProperties(LogEntry logEntry, ShowStandardBalloonMessage balloonMessage)
        {
            if (logEntry != null && balloonMessage != null)
            {
                var logEntryProperties = logEntry.ExtendedProperties;
                // The icon is stored under the display key "Message type" as its string form, not
                // under the property name.
                balloonMessage.BalloonIcon.NullCheck(icon => logEntryProperties.Add("Message type", icon.ToString()));
                balloonMessage.Title.NullCheck(title => logEntryProperties.Add(nameof(ShowStandardBalloonMessage.Title), title));
                balloonMessage.Text.NullCheck(text => logEntryProperties.Add(nameof(ShowStandardBalloonMessage.Text), text));
            }
        }

        private void ExtendLogPropertiesWithSyncItemProperties(LogEntry logEntry, SyncItem syncItem)
        {
            if (logEntry != null && syncItem != null)
            {
                var logEntryProperties = logEntry.ExtendedProperties;
                // Only RelativePath and EnvelopeId are logged here; the "LocalFile_" variant below
                // logs more fields under prefixed keys.
                syncItem.RelativePath.NullCheck(path => logEntryProperties.Add(nameof(SyncItem.RelativePath), path));
                syncItem.EnvelopeId.NullCheck(id => logEntryProperties.Add(nameof(SyncItem.EnvelopeId), id));
            }
        }

        private void ExtendLogPropertiesWithOperationResultProperties(LogEntry logEntry, string methodName, OperationResult operationResult)
        {
            // The method name is added only when operationResult is non-null, since the whole
            // block is skipped otherwise.
            if (logEntry != null && operationResult != null)
            {
                var logEntryProperties = logEntry.ExtendedProperties;
                methodName.IsNullOrWhitespaceCheck(name => logEntryProperties.Add("Method name", name));

                // Status and HttpStatusCode are always added once the result is present; only
                // StatusMessage goes through the whitespace check.
                logEntryProperties.Add(nameof(operationResult.Status), operationResult.Status);
                operationResult.StatusMessage.IsNullOrWhitespaceCheck(statusMessage => logEntryProperties.Add(nameof(operationResult.StatusMessage), statusMessage));

                logEntryProperties.Add(nameof(operationResult.HttpStatusCode), operationResult.HttpStatusCode);
            }
        }

        private void ExtendLogPropertiesWithPushActionProperties(LogEntry logEntry, PushActionBase pushAction)
        {
            if (logEntry != null && pushAction != null)
            {
                var logEntryProperties = logEntry.ExtendedProperties;
                // The type is keyed "PushActionType" rather than "Type", which keeps it distinct
                // in the shared dictionary.
                logEntryProperties.Add("PushActionType", pushAction.Type);
                pushAction.ItemRelativePath.IsNullOrWhitespaceCheck(path => logEntryProperties.Add(nameof(pushAction.ItemRelativePath), path));
                pushAction.ItemPreviousName.IsNullOrWhitespaceCheck(previousName => logEntryProperties.Add(nameof(pushAction.ItemPreviousName), previousName));
                logEntryProperties.Add(nameof(pushAction.IsItemFile), pushAction.IsItemFile);
                logEntryProperties.Add(nameof(pushAction.IsCircuitBreakerPushAction), pushAction.IsCircuitBreakerPushAction);

                (pushAction.ItemSyncInfo?.EnvelopeId ?? pushAction.ItemNdContainer?.EnvelopeId)
                    .IsNullOrWhitespaceCheck(id => logEntryProperties.Add(nameof(SyncItem.EnvelopeId), id));

                // ParentContainerEnvelopeId goes through NullCheck, unlike the envelope id just
                // before it, which goes through the whitespace check.
                pushAction.ParentContainerEnvelopeId.NullCheck(parentId => logEntryProperties.Add(nameof(pushAction.ParentContainerEnvelopeId), parentId));

                // The dates and SyncMod come only from ItemSyncInfo; an action that has only
                // ItemNdContainer logs its envelope id but none of these three.
                if (pushAction.ItemSyncInfo != null)
                {
                    logEntryProperties.Add(nameof(pushAction.ItemSyncInfo.CreationDateUtc), pushAction.ItemSyncInfo.CreationDateUtc);
                    logEntryProperties.Add(nameof(pushAction.ItemSyncInfo.LastModifiedDateUtc), pushAction.ItemSyncInfo.LastModifiedDateUtc);
                    logEntryProperties.Add(nameof(pushAction.ItemSyncInfo.SyncMod), pushAction.ItemSyncInfo.SyncMod);
                }
            }
        }

        private void ExtendLogPropertiesWithNdDocumentStatProperties(LogEntry logEntry, NdDocumentStat ndDocumentStat)
        {
            // Unlike the other extenders, a null document is recorded as "Document" = "Is Null"
            // instead of being left out, so the entry shows that the document was missing.
            if (logEntry != null)
            {
                var logEntryProperties = logEntry.ExtendedProperties;
                if (ndDocumentStat != null)
                {
                    // Name and extension are joined with a dot: Name "report" and Extension "docx"
                    // give "report.docx"; an empty extension gives "report.".
                    logEntryProperties.Add(nameof(ndDocumentStat.Name), $"{ndDocumentStat.Name}.{ndDocumentStat.Extension}");
                    logEntryProperties.Add(nameof(ndDocumentStat.Envelope), ndDocumentStat.Envelope);
                    logEntryProperties.Add(nameof(ndDocumentStat.OfficialVersion), ndDocumentStat.OfficialVersion);
                    logEntryProperties.Add(nameof(ndDocumentStat.DocumentType), ndDocumentStat.DocumentType);
                    logEntryProperties.Add(nameof(ndDocumentStat.Versions), ndDocumentStat.Versions);
                    logEntryProperties.Add(nameof(ndDocumentStat.ModifiedDate), ndDocumentStat.ModifiedDate);
                    logEntryProperties.Add(nameof(ndDocumentStat.SyncMod), ndDocumentStat.SyncMod);
                }
                else
                {
                    logEntryProperties.Add("Document", "Is Null");
                }
            }
        }

        private void ExtendLogPropertiesWithNdDocumentInfoProperties(LogEntry logEntry, NdDocumentInformation ndDocumentStat)
        {
            if (logEntry != null)
            {
                var logEntryProperties = logEntry.ExtendedProperties;
                if (ndDocumentStat != null)
                {
                    // nameof yields just the last member name, so the keys here are "Name", "Id"
                    // and so on, the same as the stat variant uses.
                    logEntryProperties.Add(nameof(ndDocumentStat.DocInfo.Name), $"{ndDocumentStat.DocInfo.Name}.{ndDocumentStat.DocInfo.Extension}");
                    logEntryProperties.Add(nameof(ndDocumentStat.DocInfo.Id), ndDocumentStat.DocInfo.Id);
                    logEntryProperties.Add(nameof(ndDocumentStat.DocInfo.Envelope), ndDocumentStat.DocInfo.Envelope);
                    logEntryProperties.Add(nameof(ndDocumentStat.DocInfo.DocumentType), ndDocumentStat.DocInfo.DocumentType);
                    logEntryProperties.Add(nameof(ndDocumentStat.DocInfo.ModifiedDate), ndDocumentStat.DocInfo.ModifiedDate);
                    logEntryProperties.Add(nameof(ndDocumentStat.DocInfo.SyncMod), ndDocumentStat.DocInfo.SyncMod);
                }
                else
                {
                    logEntryProperties.Add("Document", "Is Null");
                }
            }
        }

        private void ExtendLogPropertiesWithLocalSyncItemProperties(LogEntry logEntry, SyncItem syncItem)
        {
            if (logEntry != null && syncItem != null)
            {
                // Prefix that keeps the local item's keys apart from the document keys added to
                // the same entry.
                var localFilePrefix = "LocalFile_";
                var logEntryProperties = logEntry.ExtendedProperties;
                syncItem.RelativePath.NullCheck(path => logEntryProperties.Add($"{localFilePrefix}{nameof(syncItem.RelativePath)}", path));
                syncItem.EnvelopeId.NullCheck(id => logEntryProperties.Add($"{localFilePrefix}{nameof(syncItem.EnvelopeId)}", id));
                // LocalName, IsContainer, IsSynchronized and SyncMod are added with no check, so
                // they appear even when null or default.
                logEntryProperties.Add($"{localFilePrefix}{nameof(syncItem.LocalName)}", syncItem.LocalName);
                logEntryProperties.Add($"{localFilePrefix}{nameof(syncItem.IsContainer)}", syncItem.IsContainer);
                logEntryProperties.Add($"{localFilePrefix}{nameof(syncItem.IsSynchronized)}", syncItem.IsSynchronized);
                logEntryProperties.Add($"{localFilePrefix}{nameof(syncItem.SyncMod)}", syncItem.SyncMod);
            }
        }

        private void AddLogEventType(LogEntry logEntry, LogEventType logEventType)
        {
            // The event type is stored as its enum name string, not as the enum value.
            logEntry.ExtendedProperties.Add(nameof(LogEventType), logEventType.ToString());
        }

        private void AddResolvedStrategyName(LogEntry logEntry, string resolvedStrategyName)
        {
            // Null or empty names are skipped, while a whitespace-only name is still added.
            if (!string.IsNullOrEmpty(resolvedStrategyName))
            {
                logEntry.ExtendedProperties.Add("ResolvedStrategyName", resolvedStrategyName);
            }
        }

        private void AddCauseOfResolvedStrategy(LogEntry logEntry, string causeOfResolvedStrategy)
        {
            if (!string.IsNullOrEmpty(causeOfResolvedStrategy))
            {
                logEntry.ExtendedProperties.Add("CauseOfResolvedStrategy", causeOfResolvedStrategy);
            }
        }

        private void ExtendLogPropertiesWithExceptionDetails(LogEntry logEntry, Exception exception)
        {
            if (logEntry != null && exception != null)
            {
                var logEntryProperties = logEntry.ExtendedProperties;
                // Each property is passed to NullCheck with a callback that adds it under the
                // exception member's name; the callback reads the value from the exception again
                // rather than using its parameter.
                exception.Source.NullCheck(path => logEntryProperties.Add(nameof(exception.Source), exception.Source));
                exception.Message.NullCheck(path => logEntryProperties.Add(nameof(exception.Message), exception.Message));
                exception.TargetSite.NullCheck(path => logEntryProperties.Add(nameof(exception.TargetSite), exception.TargetSite));
                exception.StackTrace.NullCheck(path => logEntryProperties.Add(nameof(exception.StackTrace), exception.StackTrace));
                exception.InnerException.NullCheck(path => logEntryProperties.Add(nameof(exception.InnerException), exception.InnerException));
            }
        }

        private void ExtendLogPropertiesWithResponseMessageDetails(LogEntry logEntry, HttpResponseMessage message)
        {
            // Nothing is logged beyond the message text when the response is null.
            if (logEntry != null && message != null)
            {
                var logEntryProperties = logEntry.ExtendedProperties;

                // NOTE: add request info for troubleshooting.
                message.StatusCode.NullCheck(path => logEntryProperties.Add(nameof(message.StatusCode), $"{(int)message.StatusCode}({message.StatusCode})"));
                // The Content object itself is stored here; its text is added separately under
                // "ContentBody" further down.
                message.ReasonPhrase.NullCheck(path => logEntryProperties.Add(nameof(message.ReasonPhrase), message.ReasonPhrase));
                message.Content.NullCheck(path => logEntryProperties.Add(nameof(message.Content), message.Content));

                if (message.RequestMessage != null)
                {
                    if (message.RequestMessage.Headers != null)
                    {
                        // Headers belongs to the request object itself, so the Authorization
                        // header stays cleared on that request for any later use by the caller.
                        message.RequestMessage.Headers.Authorization = null; // remove authorization header because we do not want to log this value due to security reasons
                        message.RequestMessage.Headers.NullCheck(path => logEntryProperties.Add("Headers", message.RequestMessage.Headers));
                    }

                    // Method, RequestUri and request content are added whether or not the header
                    // collection was present.
                    message.RequestMessage.Method.NullCheck(path => logEntryProperties.Add("Method", message.RequestMessage.Method));
                    message.RequestMessage.RequestUri.NullCheck(path => logEntryProperties.Add(nameof(message.RequestMessage.RequestUri), message.RequestMessage.RequestUri));
                    message.RequestMessage.Content.NullCheck(path => logEntryProperties.Add("RequestMessageContent", message.RequestMessage.Content));
                }

                // Reading the body is best-effort; any failure, including one raised by the
                // blocking Result call, is swallowed so logging the response still goes ahead.
                try
                {
                    // The lifted comparison is false when Content, Headers or ContentLength is
                    // null, so a body of unknown length is never read; a length of 512 is read,
                    // while 1024 or more is not.
                    if (message.Content?.Headers?.ContentLength < MaxContentSize)
                    {
                        // Result blocks until the body has been read as a string, which is stored
                        // under the key "ContentBody".
                        message.Content.NullCheck(path => logEntryProperties.Add(nameof(message.Content) + "Body", message.Content.ReadAsStringAsync().Result));
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }

        #endregion
    }
}
