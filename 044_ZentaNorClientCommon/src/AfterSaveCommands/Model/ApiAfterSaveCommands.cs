/*
 * After-save command objects that carry data from a save to the code that handles it afterwards.
 * Every class here only stores the values passed to its constructor and adds no logic of its own.
 * The two API commands carry PopulateApiSaveResultData. The two save dialog commands carry the
 * outcome of a save dialog.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
	using COM;
	using COM.Interfaces;
	using COM.Models;
	using DocumentInfo = COM.Models.DocumentInfo;

	using Interfaces;

	using ZentaNor.Client.Common.Models;

	using Newtonsoft.Json;


	/// <summary>
	/// This command will check in a document.
	/// </summary>
	[DataContract]
	public class ApiCheckinDocumentCommand : EventCommandBase
	{
		/// <summary>
		/// The DocumentEchoInfo assigned here is not declared in this class, so it is inherited
		/// from EventCommandBase.
		/// </summary>
		public ApiCheckinDocumentCommand(
			DocumentEchoInfo documentEchoInfo, 
			PopulateApiSaveResultData populateApiSaveResultData)
		{
			this.DocumentEchoInfo = documentEchoInfo;
			this.PopulateApiSaveResultData = populateApiSaveResultData;
		}

		/// <summary>
		/// Unlike the other commands' get-only values, this one has a public setter, so the data
		/// can be replaced after construction.
		/// </summary>
		public PopulateApiSaveResultData PopulateApiSaveResultData { get; set; }
	}

	/// <summary>
	/// This command is for putting a failed save 
	/// result to the input for populate a result when API save failed
	/// </summary>
	public class ApiPopulateSaveFailedResultCommand : BaseAfterSaveCommand
	{
		/// <summary>
		/// Stores the given result data as is, with no null check.
		/// </summary>
		public ApiPopulateSaveFailedResultCommand(PopulateApiSaveResultData populateApiSaveResultData)
		{
			this.PopulateApiSaveResultData = populateApiSaveResultData;
		}

		public PopulateApiSaveResultData PopulateApiSaveResultData { get; set; }
	}

	/// <summary>
	/// This command is for putting a result to the input for save dialog populating
	/// </summary>
	public class PopulateSaveDialogResultCommand : BaseAfterSaveCommand
	{
		/// <summary>
		/// All seven values are stored without checks, and their properties are get-only, so they
		/// stay fixed once the command exists.
		/// </summary>
		public PopulateSaveDialogResultCommand(
			ExtensibilityResult result, 
			string originalFileName,
			string savedFileName,
			DocumentInfo documentInfo,
			SaveResultEventHandler saveDialogCallBack,
			ISaveResult saveDialogResult,
			bool raiseEvent)
		{
			this.Result = result;
			this.OriginalFileName = originalFileName;
			this.SavedFileName = savedFileName;
			this.DocumentInfo = documentInfo;
			this.SaveDialogCallBack = saveDialogCallBack;
			this.SaveDialogResult = saveDialogResult;
			this.RaiseEvent = raiseEvent;
		}

		public ExtensibilityResult Result { get; }

		public string OriginalFileName { get; }

		public string SavedFileName { get; }

		public DocumentInfo DocumentInfo { get; }

		public SaveResultEventHandler SaveDialogCallBack { get; }

		public ISaveResult SaveDialogResult { get; }

		/// <summary>
		/// Only stored; nothing in this class reads or acts on the flag.
		/// </summary>
		public bool RaiseEvent { get; }
	}

	/// <summary>
	/// Pairs a save dialog result with a file name; the private setters mean only the constructor
	/// assigns them.
	/// </summary>
	public class SaveDialogResultCommand : EventCommandBase
	{
		public SaveDialogResultCommand(SaveDialogResult saveDialogDialogResult, string fileName)
		{
			this.SaveDialogDialogResult = saveDialogDialogResult;
			this.FileName = fileName;
		}

		public SaveDialogResult SaveDialogDialogResult { get; private set; }

		public string FileName { get; private set; }
	}
}
