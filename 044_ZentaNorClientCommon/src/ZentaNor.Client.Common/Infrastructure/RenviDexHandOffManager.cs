/*
 * Keeps the list of hand-off file extensions stored in the registry and uses it to answer which
 * extensions can be opened and which close after check-in. InitializeHandOffExtensions must run
 * before the other members because it fills the hand-off list they read. It merges the
 * local-machine value into the current-user value, reads the current-user list back, and appends
 * it to the built-in openable types. Registry errors are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
	public class RenviDexHandOffManager : IRenviDexHandOffManager
	{
		private const string RenvidexHandoffKey = "renviDexHandoff";
		/// <summary>
		/// The merge runs when this flag is absent or parses as true. A successful merge writes
		/// false, so later initializations skip it.
		/// </summary>
		private const string RenvidexHandoffMerge = "MergeHandOffExtensions";
		private const string BaseKeyPath = "Software\\VelveDex\\ZentaNor";
		private const char CommaSeparator = ',';
		private readonly IRegistryAdapter registryAdapter;
		private readonly IExceptionLogger exceptionLogger;
		private List<string> handOffExtensions;
		/// <summary>
		/// ShouldBeClosedOnCheckIn returns true for these extensions unless they are also hand-off
		/// extensions.
		/// </summary>
		private readonly string[] autoCheckinAfterUploadExtensions = {
			"pdf", "xps", "svg", "svgz", "dwg", "dxf", "emz", "emf",
			"gif", "jpg", "png", "tif", "bmp", "wmf", 																		
		};
		private List<string> avaliableDocumentTypes = new List<string>
		{
			"csv", "dif", "doc", "dochtml", "docm", "docx", "docxml", "dot",
			"dothtml", "dotm", "dotx", "dqy", "eml", "hol", "ics", "iqy", "msg", "odc", "odp", "ods", "odt", "oft", "pot", 
			"pothtml", "potm", "potx", "ppa", "ppam", "pps", "ppsm", "ppsx", "ppt", "ppthtml", "pptm", "pptx", "pptxml", 
			"pst", "pwz", "rtf", "sldm", "sldx", "slk", "slw", "thmx", "vcf", "vcs", "wbk", "wiz", "xla", "xlam", "xlb", 
			"xlc", "xlk", "xll", "xlm", "xls", "xlsb","xlshtml", "xlsm", "xlsx", "xlt", "xlthtml", "xltm", "xltx", "xlw", "xnk"
		};

		public RenviDexHandOffManager(IRegistryAdapter registryAdapter, IExceptionLogger exceptionLogger)
		{
			this.registryAdapter = registryAdapter;
			this.exceptionLogger = exceptionLogger;
		}


		public void InitializeHandOffExtensions()
		{
			CopyHandOffKeyFromLocalMachineToCurrentUser();
			this.handOffExtensions = GetHandOffExtensions();

			// Concat builds a new list, so a list returned earlier by
			// GetAllAvailableForOpeningExtensions does not contain the added extensions.
			this.avaliableDocumentTypes = this.avaliableDocumentTypes.Concat(this.handOffExtensions).ToList();
		}

		public bool ShouldBeClosedOnCheckIn(string extension)
		{
			// Example: "PDF" matches "pdf" ignoring case and gives true unless "pdf" is also a
			// hand-off extension; "docx" gives false because it is not in the auto list.
			return this.autoCheckinAfterUploadExtensions.Any(e => e.Equals(extension, StringComparison.OrdinalIgnoreCase)) 
				&& !IsHandOffExtension(extension);
		}

		public List<string> GetAllAvailableForOpeningExtensions()
		{
			// Returns the field itself, not a copy, so a caller that changes it changes what later
			// calls return.
			return avaliableDocumentTypes;
		}

		private bool IsHandOffExtension(string extension)
		{
			return this.handOffExtensions.Any(e => e.Equals(extension, StringComparison.OrdinalIgnoreCase));
		}

		private List<string> GetHandOffExtensions()
		{
			try
			{
				var handOffSettings = this.registryAdapter.GetValue(
					RegistryHive.CurrentUser, BaseKeyPath,
					RenvidexHandoffKey);
				if (!string.IsNullOrEmpty(handOffSettings))
				{
					// Entries are trimmed, so "pdf, dwg" yields "pdf" and "dwg"; a trailing comma
					// leaves an empty entry.
					return handOffSettings.Split(CommaSeparator).Select(p=>p.Trim()).ToList();
				}
			}
			catch (Exception error)
			{
				exceptionLogger.Log(error);
			}
            // Reached when the value is null or empty, or when reading it failed.
            return new List<string>();
		}

		private void MergeHandOffExtensions(string localMachineHandOffValue, string currentUserHandOffValue)
		{
			var extList = new List<string>();

			// With no local-machine value nothing is written, not even the flag, so the merge is
			// tried again on the next initialization.
			if (localMachineHandOffValue != null)
				extList.AddRange(localMachineHandOffValue.Split(CommaSeparator).ToList());
			else
				return;

			if(currentUserHandOffValue != null)
				extList.AddRange(currentUserHandOffValue.Split(CommaSeparator).ToList());

			// Local-machine entries come first and Distinct keeps first occurrences. Example:
			// "pdf,dwg" plus "dwg,xps" is written as "pdf,dwg,xps".
			var distinctExtensions = extList.Distinct();

			this.registryAdapter.SetKeyValue(RegistryHive.CurrentUser, BaseKeyPath, RenvidexHandoffMerge, false);
			this.registryAdapter.SetKeyValue(RegistryHive.CurrentUser, BaseKeyPath, RenvidexHandoffKey,
                    distinctExtensions.Aggregate((i, j) => i + "," + j));
		}

		private void CopyHandOffKeyFromLocalMachineToCurrentUser()
		{
			try
			{
				var currentUserHandOffValue = this.registryAdapter.GetValue(
					RegistryHive.CurrentUser, BaseKeyPath,
					RenvidexHandoffKey);

				var mergedKeyCreated = this.registryAdapter.GetValue(
					RegistryHive.CurrentUser, BaseKeyPath,
					RenvidexHandoffMerge);

				var localMachineHandOffValue = this.registryAdapter.GetValue(
					RegistryHive.LocalMachine, BaseKeyPath,
					RenvidexHandoffKey);

				// TryParse leaves isKeyCreated false for null or unparsable text. The separate
				// null check lets a missing flag still trigger the merge, while text such as
				// "false" skips it.
				Boolean.TryParse(mergedKeyCreated, out bool isKeyCreated);

				if (mergedKeyCreated == null || isKeyCreated)
				    MergeHandOffExtensions(localMachineHandOffValue, currentUserHandOffValue);				
			}
			catch (Exception error)
			{
				exceptionLogger.Log(error);
			}
		}
	}
}
