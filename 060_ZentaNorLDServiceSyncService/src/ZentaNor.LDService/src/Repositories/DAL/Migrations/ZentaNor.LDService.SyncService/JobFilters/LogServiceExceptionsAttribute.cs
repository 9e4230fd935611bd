/*
 * An election filter that logs each job failure at error level, tagged with the cabinet and
 * document ids found in the job arguments. It only acts when the elected state is a FailedState
 * and the job is present. It does not change the elected state.
 */
using System.Linq;
using Hangfire.Common;
using Hangfire.States;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.SyncService.Properties;
using NLog;

namespace ZentaNor.LDService.SyncService.JobFilters
{
	internal sealed class LogServiceExceptionsAttribute : JobFilterAttribute, IElectStateFilter
	{
		private static readonly ILogger logger = LoggerProvider.Default.Jobs;

		public LogServiceExceptionsAttribute()
		{
		    Order = 970;
		}

		public string Message { get; set; }

		public void OnStateElection(ElectStateContext context)
		{
			if (!(context.CandidateState is FailedState failedState))
				return;

			var job = context.BackgroundJob.Job;

			if (job == null)
				return;

			var args = job.Args.ToArray();

			var cabinetId = JobParameterHelper.ObtainCabinetIdFromJob(job);
			var docId = JobParameterHelper.ObtainDocumentIdFromJob(job);
            // The state's own Reason wins, and the exception message is used only when Reason is
            // null.
            var reason = failedState.Reason ?? failedState.Exception.Message;
			// A blank Message falls back to a resource text naming the job. Otherwise Message is
			// formatted with the job arguments, keeping the raw text on a format error.
			var message = string.IsNullOrWhiteSpace(Message)
			    ? string.Format(Resource.LogServiceExceptionsAttributeJobFailedMessage, JobParameterHelper.JobName(job))
			    : JobParameterHelper.FormatString(Message, args);
		    logger.Log(cabinetId, docId, LogLevel.Error, failedState.Exception, $"{message} {reason}");
		}
	}
}
