/*
 * Stores and reads one string of environment information under a fixed analytics key. Each call
 * opens its own unit of work from the container and disposes it when the call returns. Both
 * methods report entry, exit and exceptions to a shared trace decorator, which decides whether a
 * failure is rethrown or swallowed.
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
	/// The analytics info adapter
	/// </summary>
	public class AnalyticsInfoAdapter : IAnalyticsInfoAdapter
	{
		/// <summary>
		/// The getter and setter share this row key, so at most one environment record exists.
		/// Changing the key leaves any previously stored row unreachable by the getter.
		/// </summary>
		private const string EnvironmentInfoType = "environmentInfo";

		/// <summary>
		/// Created on first use from the default decorator factory and shared by every instance of
		/// the adapter.
		/// </summary>
		private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator
			= new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

		private readonly IInjectionContainer container;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="AnalyticsInfoAdapter"/> class. 
		/// </summary>
		public AnalyticsInfoAdapter(IInjectionContainer container)
		{
			this.container = container;
		}

		#endregion Constructor

		#region Public Methods

		/// <inheritdoc/>
		public string GetLoggedEnvironmentInfo()
		{
			string result = default;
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
				// Returns null when no row exists for the key, because of the null-conditional
				// access.
				result = uow.AnalyticsInfoRepository.GetById(EnvironmentInfoType)?.Data;
			}
			catch (Exception exception)
			{
				// When the decorator handles the exception, control falls through, and OnExit
				// reports the still-default null result, which is then returned.
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}

		/// <inheritdoc/>
		public void SetLoggedEnvironmentInfo(string data)
		{
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { data };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				// Upsert replaces any earlier value under the same key, so the last write wins.
				uow.AnalyticsInfoRepository.Upsert(new AnalyticsInfoEntity
				{
					Type = EnvironmentInfoType,
					Data = data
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
		#endregion
	}
}
