/*
 * Builds a command request that moves one sync item between two folders. It carries a single Move
 * command naming the source folder, the destination folder and the item by EnvelopeId.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models.PostRequests
{
	public class MovePostRequest : CommandRequest
	{
		public MovePostRequest(
			SyncItem sourceSyncFolder,
			SyncItem destinationSyncFolder,
			SyncItem syncItemForMove)
		{
			// The request and its command each get their own new GUID.
			Id = Guid.NewGuid().ToString();

			Commands = new List<Command>();

			var command = new MoveCommand
			{
				CommandType = CommandType.Move,
				Id = Guid.NewGuid().ToString(),
				Source = sourceSyncFolder.EnvelopeId,
				Destination = destinationSyncFolder.EnvelopeId,
				Envelopes = new List<string> { syncItemForMove.EnvelopeId }
			};

			Commands.Add(command);
		}
	}
}
