/*
 * Processes download requests on top of ProducerConsumerBase, handing each one to an
 * obtain-document adapter and returning the adapter's result. While a request is processed it sits
 * in processingRequests. SingleOrDefault, Any and ForEach then look at both in-flight and queued
 * requests under that list's lock. A request whose result reports IsAlreadyDownloading is queued
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

using ZentaNor.Client.AddIn.Interfaces;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.AddIn
{
	public class DownloadWorker<TDownloadDocumentRequest, TDownloadDocumentResult> : ProducerConsumerBase<TDownloadDocumentRequest, TDownloadDocumentResult>
		where TDownloadDocumentRequest : DownloadDocumentRequest
		where TDownloadDocumentResult : DownloadDocumentResult
	{
		private readonly IObtainDocumentAdapter<TDownloadDocumentRequest, TDownloadDocumentResult> obtainDocumentAdapter;
		private readonly IExceptionLogger exceptionLogger;
		/// <summary>
		/// Requests now inside DoWork. Every access, including the Queue reads below, happens while
		/// this list is locked.
		/// </summary>
		private readonly List<TDownloadDocumentRequest> processingRequests;

		public DownloadWorker(
			IObtainDocumentAdapter<TDownloadDocumentRequest, TDownloadDocumentResult> obtainDocumentAdapter,
			IExceptionLogger exceptionLogger)
		{
			this.obtainDocumentAdapter = obtainDocumentAdapter;
			this.exceptionLogger = exceptionLogger;
			processingRequests = new List<TDownloadDocumentRequest>();
		}

		protected override TDownloadDocumentResult DoWork(TDownloadDocumentRequest request)
		{
			TDownloadDocumentResult result = null;
			// Disposes the request at the end if it implements IDisposable; otherwise
			// Disposable.Empty makes the using do nothing.
			using (request as IDisposable ?? Disposable.Empty)
			{
				lock (processingRequests)
				{
					processingRequests.Add(request);
				}

				try
				{
					result = obtainDocumentAdapter.ProcessRequest(request);
				}
				catch (Exception exception)
				{
					// Adapter exceptions are handled here and leave result null, so DoWork returns
					// null instead of throwing.
					exceptionLogger.Handle(exception);
				}
				finally
				{
					lock (processingRequests)
					{
						processingRequests.Remove(request);
					}

					// False is the value used when result is null, so failed requests are not
					// queued again.
					if (result.NullCheck(d => d.IsAlreadyDownloading, false))
					{
						Enqueue(request);
					}
				}
			}

			return result;
		}

		public override void Enqueue(TDownloadDocumentRequest request)
		{
			// CanEnqueue comes from the base class. When it is false, requests, re-queued ones
			// included, are dropped without notice.
			if (!CanEnqueue)
			{
				return;
			}

			base.Enqueue(request);
		}

		public TDownloadDocumentRequest SingleOrDefault(TDownloadDocumentRequest request)
		{
			lock (processingRequests)
			{
				// Searches in-flight requests first, then the queue, with AreEqual. LINQ's
				// SingleOrDefault throws if either collection holds more than one match.
				return processingRequests.SingleOrDefault(request.AreEqual) ?? Queue.SingleOrDefault(request.AreEqual);
			}
		}

		public bool Any(Func<TDownloadDocumentRequest, bool> predicate)
		{
			// A null predicate counts as no match.
			if (predicate == null)
			{
				return false;
			}

			lock (processingRequests)
			{
				return processingRequests.Any(predicate) || Queue.Any(predicate);
			}
		}

		public void ForEach(Action<TDownloadDocumentRequest> doAction)
		{
			// doAction runs while the lock is held, so it must not wait on another caller of this
			// lock.
			lock (processingRequests)
			{
				foreach (var request in processingRequests)
				{
					doAction(request);
				}

				foreach (var request in Queue)
				{
					doAction(request);
				}
			}
		}
	}
}
