/*
 * Wraps document save, save-as and save-copy calls so that the document's file name sits in
 * renviDexDocumentSaveOperations while the save runs. It also decides whether a file's content may
 * be written. CheckDocumentContentCanBeSaved lets through any file with a save in progress.
 * Otherwise it looks up echo info for the file and, if there is any, asks the DLP rule checker for
 * write authorization. All three Execute methods go through PerformSaveOperation.
 */
using System;
using System.Collections.Generic;

using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Helpers;

namespace ZentaNor.Client.AddIn
{
	public class DocumentSaveProcessesManager : IDocumentSaveProcessesManager
	{
		private readonly IEchoingServiceAdapter echoingServiceAdapter;
		private readonly IDlpRuleChecker dlpRuleChecker;
		private readonly IExceptionLogger exceptionLogger;
		private readonly IDialogFactory dialogFactory;

		/// <summary>
		/// File names of saves now running. It is a list, so a name added twice stays until it is
		/// removed twice.
		/// </summary>
		public List<string> renviDexDocumentSaveOperations { get; }

		public DocumentSaveProcessesManager(
			IEchoingServiceAdapter echoingServiceAdapter,
			IDlpRuleChecker dlpRuleChecker,
			IExceptionLogger exceptionLogger,
			IDialogFactory dialogFactory)
		{
			this.echoingServiceAdapter = echoingServiceAdapter;
			this.dlpRuleChecker = dlpRuleChecker;
			this.exceptionLogger = exceptionLogger;
			this.dialogFactory = dialogFactory;
			renviDexDocumentSaveOperations = new List<string>();
		}

		public void ExecuteSaveOperation(IDocument document)
		{
			PerformSaveOperation(document, () =>
			{
				document.NullCheck(d => d.Save());
			});
		}

		public void ExecuteSaveAsOperation(IDocument document, string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType)
		{
			PerformSaveOperation(document, () =>
			{
				document.NullCheck(d => d.SaveAs(fileName, fileFormat, bookmarksType));
			}, () =>
			{
				// Runs only after SaveAs returned without throwing, and after the name has left
				// the in-progress list.
				document.NullCheck(d => d.ReopenDocumentIfExported(fileName, fileFormat));
			});
		}

		public void ExecuteSaveCopyOperation(IDocument document, string fileName)
		{
			PerformSaveOperation(document, () =>
			{
				document.NullCheck(d => d.SaveCopyAs(fileName));
			});
		}

		public bool CheckDocumentContentCanBeSaved(string fileName)
		{
			try
			{
				// A save started through this manager skips the DLP check.
				if (renviDexDocumentSaveOperations.Contains(fileName))
				{
					return true;
				}

				var documentEchoInfo = echoingServiceAdapter.GetDocumentEchoInfo(fileName);
				if (documentEchoInfo != null)
				{
					var documentId = new EnvelopeIdDescription
						{
							StringRepresentation = documentEchoInfo.Id,
							VersionNumber = documentEchoInfo.Version
						};
					// Blocks on the task's Result. A null result, or HasPassed true, falls through
					// and permits the save.
					var result = dlpRuleChecker.CheckRule(
											documentId,
											ZentaNor.Rest.Contracts.Enums.V2.DlpRules.MicrosoftOfficeDocumentWriteAuthorization,
											null).Result;

					if (result?.HasPassed == false)
					{
						// A failed rule shows a violation dialog and refuses the save.
						DlpHelper.ShowViolationMessage(result, dialogFactory);
						return false;
					}
				}

				return true;
			}
			catch (Exception exception)
			{
				// Any failure during lookup or the rule check is logged, and the save is still
				// allowed.
				exceptionLogger.Log(exception, true, false);

				return true;
			}
		}

		public bool CheckHasSaveOperation(string fileName)
		{
			try
			{
				return renviDexDocumentSaveOperations.Contains(fileName);
			}
			catch (Exception exception)
			{
				exceptionLogger.Log(exception, true, false);
				return false;
			}
		}

		private void PerformSaveOperation(IDocument document, Action saveAction, Action postSaveAction = null)
		{
			var success = false;
			// Read once before saving, so the name removed in finally is the same one that was
			// added.
			var fileName = document.FileName;
			try
			{

				renviDexDocumentSaveOperations.Add(fileName);
				saveAction.Invoke();
				success = true;
			}
			finally
			{
				// Removed whether or not the save threw. An exception from saveAction still
				// propagates, and postSaveAction is then skipped.
				renviDexDocumentSaveOperations.Remove(fileName);
				if (success)
				{
					postSaveAction?.Invoke();
				}
			}
		}
	}
}
