using System;
using System.IO;
using System.Threading;
using ZentaNor.Client.Common.Infrastructure.Tracing;

namespace ZentaNor.Client.Common.Infrastructure
{
	/// <summary>
	/// File operations retried while another process holds the file (a sharing or lock violation), and deletes that
	/// only trace their failure.
	/// </summary>
	public static class ExceptionHelper
	{
		private const int ErrorSharingViolation = 32;
		private const int ErrorLockViolation = 33;
		private const int DefaultRetryCount = 5;
		private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(500);

		/// <summary>Runs the action, again up to <paramref name="retryCount"/> times while the file it works on is locked.</summary>
		public static void RetryIfFileLocked(Action action, int retryCount = DefaultRetryCount)
		{
			Retry(action, retryCount, exception => exception is IOException ioException && IsFileLockedException(ioException));
		}

		/// <summary>
		/// Runs an Office call that reads or writes a file (an attachment added or removed), again up to
		/// <paramref name="retryCount"/> times while it fails on the file or on the busy application.
		/// </summary>
		public static void IoRetry(Action action, int retryCount = DefaultRetryCount)
		{
			Retry(action, retryCount, exception => exception is IOException || exception is System.Runtime.InteropServices.COMException);
		}

		/// <summary>As <see cref="RetryIfFileLocked"/>; a failure is traced and answered with false.</summary>
		public static bool SafeRetryIfFileLocked(Action action, int retryCount = DefaultRetryCount)
		{
			try
			{
				RetryIfFileLocked(action, retryCount);
				return true;
			}
			catch (Exception exception)
			{
				TracingHelper.WriteIfEnabled("SafeRetryIfFileLocked: {0}", exception);
				return false;
			}
		}

		/// <summary>Whether another process still holds the file after <paramref name="retryCount"/> retries.</summary>
		public static bool IsFileLocked(string path, int retryCount = DefaultRetryCount)
		{
			try
			{
				RetryIfFileLocked(() => File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose(), retryCount);
				return false;
			}
			catch (IOException exception) when (IsFileLockedException(exception))
			{
				return true;
			}
		}

		public static void DeleteFileSafe(string path)
		{
			SafeRetryIfFileLocked(() => File.Delete(path), 0);
		}

		public static void DeleteFileSafeWithRetrysIfFileLocked(string path)
		{
			SafeRetryIfFileLocked(() => File.Delete(path));
		}

		private static void Retry(Action action, int retryCount, Func<Exception, bool> canRetry)
		{
			for (var attempt = 0; ; attempt++)
			{
				try
				{
					action();
					return;
				}
				catch (Exception exception) when (canRetry(exception) && attempt < retryCount)
				{
					Thread.Sleep(RetryDelay);
				}
			}
		}

		private static bool IsFileLockedException(IOException exception)
		{
			var code = exception.HResult & 0xFFFF;
			return code == ErrorSharingViolation || code == ErrorLockViolation;
		}
	}
}
