/*
 * Starts a document in a new process, choosing how by comparing the requested executable with the
 * one registered for the file's extension. When the requested executable is empty or matches it,
 * the file goes through the shell, either directly or quoted as an argument to explorer.exe;
 * otherwise that executable gets the quoted file name. Any exception is traced, then the file is
 * started by name alone.
 */
using System;
using System.Diagnostics;
using System.IO;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure.Tracing;

using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client
{
	public class DocumentStarter : IDocumentStarter
	{
		public DocumentStarter(IProcessesHelper processHelper, IOpenDocumentsSettings openDocumentsSettings)
		{
			this.processHelper = processHelper;
			this.openDocumentsSettings = openDocumentsSettings;
		}

		#region Methods
		public void Start(string fileName, string executablePath)
		{
			try
			{
				var executablePathByExtension = processHelper.GetExtensionExecutablePath(Path.GetExtension(fileName));

				// The match ignores case, so C:\Tools\App.exe equals c:\tools\app.exe, and an
				// empty executablePath always takes the shell route.
				if (executablePathByExtension.Equals(executablePath, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(executablePath))
				{
					ProcessStartInfo processStartInfo = new ProcessStartInfo();

					processStartInfo.UseShellExecute = true;

					if (openDocumentsSettings.DocumentOpenMethod == DocumentOpenMethod.ByExplorer)
					{
						processStartInfo.FileName 	= ExplorerFileName;
						processStartInfo.Arguments 	= string.Format(FileArgFormat, fileName);
					}
					else
					{
						processStartInfo.FileName 	= fileName;
					}

					processHelper.StartProcess(processStartInfo);
				}
				else
				{
					processHelper.StartProcess(executablePath, string.Format(FileArgFormat, fileName));
				}
			}
			catch (Exception e)
			{
				TracingHelper.WriteIfEnabled("Can't start document '{0}' with explorer as parent with error: {1}", fileName, e.Message);
				processHelper.StartProcess(fileName);
			}
		}
		#endregion

		#region Fields
		private static readonly string ExplorerFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe");

		/// <summary>
		/// Double quotes keep a path with spaces, such as C:\My Docs\a.txt, together as one
		/// argument.
		/// </summary>
		private const string FileArgFormat = "\"{0}\"";

		private readonly IProcessesHelper processHelper;

		private readonly IOpenDocumentsSettings openDocumentsSettings;

		private static readonly Lazy<Decorators.Contract.ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<Decorators.Contract.ITraceLogCallDecorator>(DefaultFactory.GetDecorator<Decorators.Contract.ITraceLogCallDecorator>);
		#endregion
	}
}
