/*
 * Reads names and argument values from Hangfire jobs by reflection over the job method. JobName
 * prefers a DisplayName attribute on the method, formatted with the job arguments, and falls back
 * to the job's own string form. FormatString never lets a bad format throw. It returns the format
 * unchanged instead. The cabinet and document id getters find the method parameter with that name,
 * ignoring case, and read the argument at the same position. The failed-set key helper builds a
 * per-cabinet key.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using EnsureThat;
using Hangfire.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.JobFilters
{
	public static class JobParameterHelper
    {
		[NotNull]
		public static string JobName(Job job)
		{
			if (job == null)
				return Resource.JobReferenceIsNull;

			var displayName = job.Method.GetCustomAttribute(typeof(DisplayNameAttribute)) as DisplayNameAttribute;

			return displayName?.DisplayName != null ? FormatString(displayName.DisplayName, job.Args.ToArray()) : job.ToString();
		}

		[CanBeNull]
		public static string FormatString(string format, params object[] arguments)
		{
			if (format == null)
				return null;

			try
			{
				// Example: "Sync {0}" with ["7"] gives "Sync 7". "Sync {1}" with one argument
				// throws FormatException and returns "Sync {1}".
				return arguments != null ? string.Format(format, arguments) : format;
			}
			catch (FormatException)
			{
				return format;
			}
		}

		/// <summary>
		/// Gets index of parameter in method declaration
		/// </summary>
		[Pure]
		[CanBeNull]
		public static int? GetIndexOfParameter([NotNullOrWhiteSpace] string name, [NotNull] ParameterInfo[] parameters)
		{
			EnsureArg.IsNotNull(parameters);
			EnsureArg.IsNotNullOrWhiteSpace(name);

			// Returns null when no parameter matches. SingleOrDefault throws if two parameters
			// match when case is ignored.
			return parameters.Where(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				.Select(p => new int?(p.Position))
				.SingleOrDefault();
		}

		[CanBeNull]
		public static string ObtainCabinetIdFromJob([CanBeNull] Job job)
		{
			return GetParameterValue("CabinetId", job);
		}

		[CanBeNull]
		public static string ObtainDocumentIdFromJob([CanBeNull] Job job)
		{
			return GetParameterValue("DocumentId", job);
		}

		[Pure]
		[NotNullOrWhiteSpace]
		public static string GetFailedJobCabinetSetKey([NotNullOrWhiteSpace] string cabinetId)
		{
			EnsureArg.IsNotNullOrWhiteSpace(cabinetId);

			// Example: cabinet "42" gives the key "42:failed".
			return cabinetId + ":failed";
		}

		[CanBeNull]
		private static string GetParameterValue(string name, Job job)
		{
			if (job == null)
				return null;

			var cabinetIdPosition = GetIndexOfParameter(name, job.Method.GetParameters());

			// Returns null when the method has no such parameter or the argument at that position
			// is null.
			return cabinetIdPosition.HasValue ? job.Args[cabinetIdPosition.Value]?.ToString() : null;
		}
	}
}
