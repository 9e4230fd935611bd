/*
 * Records, for each folder and view pair, whether a location column has been added. The key is the
 * folder id and the view name joined with an underscore. The check reads the flag and treats a
 * missing record as false, while the update writes the flag through an upsert. Each call resolves
 * its own unit of work and follows the same trace decorator pattern of entry, exit and exception.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Dal
{
	/// <summary>
	/// The folder view data adapter.
	/// </summary>
	public class FolderViewDataAdapter : IFolderViewDataAdapter
	{
		#region Declarations

		/// <summary>
		/// Resolved lazily from the default decorator factory on first use and shared by every
		/// instance of the adapter.
		/// </summary>
		private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator
			= new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

		private readonly IInjectionContainer container;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="FolderViewDataAdapter"/> class.
		/// </summary>
		public FolderViewDataAdapter(IInjectionContainer container)
		{
			this.container = container;
		}
		#endregion Constructor

		/// <inheritdoc/>
		public bool CheckNdLocationColumnAddedToFolder(string folderId, string viewName)
		{
			bool result = default;
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { folderId, viewName };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				// Key example: folderId "f1" and viewName "Inbox" give "f1_Inbox". This format
				// must match the one built in UpdateNdLocationColumnInfo, or the stored flag is
				// never found.
				var folderViewData = uow.FolderViewDataRepository.GetById($"{folderId}_{viewName}");
				if (folderViewData != null)
					result = folderViewData.HasNdLocationColumnBeenAdded;
				else
					result = false;
			}
			catch (Exception exception)
			{
				// If the decorator absorbs the exception, result stays false, so callers see the
				// same value as for an absent record.
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}


		/// <inheritdoc/>
		public void UpdateNdLocationColumnInfo(string folderId, string viewName, bool hasBeenAdded)
		{
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { folderId, viewName, hasBeenAdded };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				// The entity's FolderId holds the composite folder and view key, not the bare
				// folder id.
				var folderViewData = new FolderViewDataEntity
				{
					FolderId = $"{folderId}_{viewName}",
					HasNdLocationColumnBeenAdded = hasBeenAdded
				};

				uow.FolderViewDataRepository.Upsert(folderViewData);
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
	}
}
