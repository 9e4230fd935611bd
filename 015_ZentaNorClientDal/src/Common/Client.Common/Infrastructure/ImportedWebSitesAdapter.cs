/*
 * Returns the imported web site records after syncing the database with matching files found under
 * the entry assembly's directory. The scan derives each record's id from the file name. It upserts
 * a record when the database lacks that id or holds an older import date. The isInitialized flag
 * is set only when a scan finishes without error, which stops later calls from rescanning; a
 * failed scan is logged and tried again on the next call. Every method, private ones included,
 * goes through the trace decorator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using INdClickLogger = ZentaNor.NdClick.Contracts.Interfaces.INdClickLogger;

namespace ZentaNor.Client.Dal
{
	/// <summary>
	/// The imported websites info adapter
	/// </summary>
	public class ImportedWebSitesAdapter : IImportedWebSitesAdapter
	{
		private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator
			= new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

		private readonly IInjectionContainer container;

		/// <summary>
		/// Per-instance state: each adapter instance runs its own scan. It becomes true only after
		/// a complete scan, and a scan that throws leaves it false.
		/// </summary>
		private bool isInitialized;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ImportedWebSitesAdapter"/> class. 
		/// </summary>
		public ImportedWebSitesAdapter(IInjectionContainer container)
		{
			this.container = container;
		}

		#endregion Constructor

		#region Public Methods
		/// <summary>
		/// Gets all Imported Web Sites.
		/// </summary>
		public IEnumerable<ImportedWebSitesInfo> GetImportedWebSitesInfo()
		{
			IEnumerable<ImportedWebSitesInfo> result = default;
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				// The scan runs before the read, so records refreshed from files are included in
				// the returned list.
				if (!isInitialized)
				{
					InitializeImportWebSites();
				}

				result = GetImportedWebSitesInfosFromDb();
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		#endregion

		#region Private Methods

		private void InitializeImportWebSites()
		{
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				try
				{
					// Existing records are read first so each file can be compared with its stored
					// import date.
					var importWebSitesInfos = GetImportedWebSitesInfosFromDb();
					// The search covers the entry assembly's directory and every subdirectory
					// below it.
					var allFilesAndDirectories = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "*.ext", SearchOption.AllDirectories);
					foreach (var importWebSite in allFilesAndDirectories)
					{
						// The id is the second underscore-separated part of the file name without
						// its extension: "site_42_v2" gives "42". A name with no underscore throws
						// IndexOutOfRangeException, which ends the whole scan in the catch below.
						// The file's text becomes the stored content, and its last write time
						// becomes the import date.
						var importedWebSitesInfo = new ImportedWebSitesInfo
						{
							Id = Path.GetFileNameWithoutExtension(importWebSite).Split('_')[1],
							ImportedWebSites = File.ReadAllText(importWebSite),
							ImportDate = File.GetLastWriteTime(importWebSite)
						};
						var webSitesInfo = importWebSitesInfos.FirstOrDefault(i => i.Id == importedWebSitesInfo.Id);
						// A file is saved only when its id is new or its last write time is later
						// than the stored date, so unchanged files are not rewritten. The
						// comparison uses the snapshot read before the loop, not records saved
						// during it.
						if (webSitesInfo == null || webSitesInfo.ImportDate < importedWebSitesInfo.ImportDate)
						{
							SaveImportedWebSiteInfo(importedWebSitesInfo);
						}
					}

					isInitialized = true;
				}
				catch (Exception ex)
				{
					// Scan errors are logged and swallowed here instead of reaching the decorator,
					// so GetImportedWebSitesInfo still returns the current database contents.
					container.Resolve<INdClickLogger>().Error(ex, "ImportWebSites error");
				}
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, default);
		}

		private void SaveImportedWebSiteInfo(ImportedWebSitesInfo importedWebSitesInfo)
		{
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { importedWebSitesInfo };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				uow.ImportedWebSitesInfoRepository.Upsert(new ImportedWebSitesInfoEntity
				{
					Id = importedWebSitesInfo.Id,
					ImportedWebSites = importedWebSitesInfo.ImportedWebSites,
					ImportDate = importedWebSitesInfo.ImportDate
				});
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, default);
		}

		private IEnumerable<ImportedWebSitesInfo> GetImportedWebSitesInfosFromDb()
		{
			IEnumerable<ImportedWebSitesInfo> result = default;
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				// Maps repository entities to contract models field by field. Select is deferred,
				// so the mapping runs when the result is enumerated.
				result = uow.ImportedWebSitesInfoRepository.Get().Select(importedWebSitesInfo =>
					new ImportedWebSitesInfo
					{
						Id = importedWebSitesInfo.Id,
						ImportedWebSites = importedWebSitesInfo.ImportedWebSites,
						ImportDate = importedWebSitesInfo.ImportDate
					});
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		#endregion
	}
}
