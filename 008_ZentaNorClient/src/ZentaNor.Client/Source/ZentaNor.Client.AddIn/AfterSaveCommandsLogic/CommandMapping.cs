/*
 * Pairs each after-save command model type with the executor type that carries it out, in one
 * static lookup table. DocumentAddInModule assigns Mapping to its CommandExecutorHelper singleton,
 * so a new command needs its pair added here.
 */
using System;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using System.Collections.Generic;

namespace ZentaNor.Client.AddIn.AfterSaveCommandsLogic
{
	static class CommandMapping
	{
		/// <summary>
		/// Keys must be unique: a repeated command type makes the collection initializer throw when
		/// the class is first initialized.
		/// </summary>
		static readonly Dictionary<Type, Type> mapping = new Dictionary<Type, Type>
		{
			{ typeof(CloseDocumentCommand), typeof(CloseDocumentCommandExecutor)},
			{ typeof(DeleteDocumentCommand), typeof(DeleteDocumentCommandExecutor)},
			{ typeof(DeleteVersionCommand), typeof(DeleteVersionCommandExecutor)},
			{ typeof(RunMacroCommand), typeof(RunMacroCommandExecutor)},
			{ typeof(SaveAsDocumentCommand), typeof(SaveAsDocumentCommandExecutor)},
			{ typeof(SavedEventCommand), typeof(SavedEventCommandExecutor)},
			{ typeof(SaveDocumentCommand), typeof(SaveDocumentCommandExecutor)},
			{ typeof(SavingEventCommand), typeof(SavingEventCommandExecutor)},
			{ typeof(UpdateStampCommand), typeof(UpdateStampCommandExecutor)},
			{ typeof(ShowMessageOnSaveFailCommand), typeof(ShowMessageOnSaveFailCommandExecutor)},
			{ typeof(UploadDocumentCommand), typeof(UploadDocumentCommandExecutor)},
			{ typeof(ShowUnofficialCreatedCommand), typeof(ShowUnofficialCreatedCommandExecutor)},
			{ typeof(UpdateTitleCommand), typeof(UpdateTitleCommandExecutor)},
			{ typeof(SaveDialogResultCommand), typeof(SaveDialogResultCommandExecutor)}
		};

		/// <summary>
		/// Returns the shared instance itself, so any change made through it is seen by every
		/// caller.
		/// </summary>
		public static Dictionary<Type, Type> Mapping { get { return mapping; } }
	}
}
