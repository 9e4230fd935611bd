/*
 * Declares a logger whose Log overloads each pair a message or format string with one kind of sync
 * object. These objects are change commands, pull or push actions with their skip reasons, balloon
 * messages, sync items, operation results, document information or statistics, line lists,
 * exceptions and HTTP responses. By C# overload rules, a call such as Log("text") with a single
 * string binds to Log(string message), because the params overload applies only in expanded form.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IActionLogger
    {
        void Log(string message);

        void Log(string format, params string[] args);

        void Log(string message, IEnumerable<ChangeCommand> changeCommands);

        /// <summary>
        /// skipReason defaults to PullActionSkipReason.None, so a caller with no skip reason can
        /// omit it.
        /// </summary>
        void Log(string message, ChangeCommand command, PullActionSkipReason skipReason = PullActionSkipReason.None);

        /// <summary>
        /// skipReason defaults to PushActionSkipReason.None and resolvedStrategyName to null, so
        /// both can be omitted.
        /// </summary>
        void Log(string message, PushActionBase pushAction, PushActionSkipReason skipReason = PushActionSkipReason.None, string resolvedStrategyName = null);

        void Log(string message, ShowStandardBalloonMessage balloonMessage);

        void Log(string message, SyncItem syncItem);

        /// <summary>
        /// Takes the calling method's name as a separate string next to the OperationResult being
        /// logged.
        /// </summary>
        void Log(string message, string methodName, OperationResult operationResult);

        void Log(string format, NdDocumentInformation ndDocumentInfo, params string[] args);

        void Log(string format, NdDocumentStat ndDocumentInfo, params string[] args);

        /// <summary>
        /// Combines a sync item and a document stat in one entry, followed by the format arguments.
        /// </summary>
        void Log(string format, SyncItem syncItem, NdDocumentStat docInfo, params string[] args);

        void Log(string format, SyncItem syncItem, params string[] args);

        void Log(Exception exception);

        /// <summary>
        /// The lines list sits between the format and its params arguments, so it is always passed
        /// explicitly.
        /// </summary>
        void Log(string format, List<string> lines, params string[] args);
        void Log(HttpResponseMessage message);
    }
}
