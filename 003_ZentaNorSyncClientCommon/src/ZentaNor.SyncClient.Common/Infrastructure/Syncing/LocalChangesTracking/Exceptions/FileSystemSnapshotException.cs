/*
 * Exception type for file system snapshot failures, with the three standard Exception constructors
 * passing their arguments straight to the base class.
 */
using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Exceptions
{
	public class FileSystemSnapshotException : Exception
	{
		public FileSystemSnapshotException() : base()
		{
		}

		public FileSystemSnapshotException(string message) : base(message)
		{
		}

		public FileSystemSnapshotException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
